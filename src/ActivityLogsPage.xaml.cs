/*
 * Xamarin.Forms page that binds a new ActivityLogsViewModel and clears the list's selection after
 * each tap.
 */
using DALSATRA.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActivityLogsPage : ContentPage
	{
		public ActivityLogsPage()
		{
			InitializeComponent();
			// The view model is created after InitializeComponent, so the XAML bindings resolve
			// against it.
			this.BindingContext = new ActivityLogsViewModel();
		}
		void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var listView = (ListView)sender;
			// Setting SelectedItem to null keeps the tapped row from staying highlighted.
			listView.SelectedItem = null;
		}
	}
}
