/*
 * Runs the navigation shell: picking a menu item, or a trigger property change on the master view
 * model, closes the master pane and pushes a page onto the detail navigation stack. When the
 * profile page opens, changes to its image path and name are copied back into the master view
 * model, so the menu header matches the profile.
 */
using DALSATRA.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Dashboard : MasterDetailPage
	{
		public Dashboard()
		{
			InitializeComponent();
			MasterPage.ListView.ItemSelected += ListView_ItemSelected;
			MasterPage.DashboardMasterViewModel.PropertyChanged += DashboardMasterViewModel_PropertyChanged;
			Title = "Navigator";
		}

		private async void DashboardMasterViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(DashboardMasterViewModel.ProfileTrigger):
					IsPresented = false;

					var profilePage = new ProfilePage();

					// A new handler is attached for each opened profile page. The image path is
					// copied only when it is neither null nor empty, and the name only when it is
					// not empty.
					profilePage.ProfileViewModel.PropertyChanged += (s, args) =>
					{
						switch (args.PropertyName)
						{
							case nameof(ProfileViewModel.ProfileImageLocalPath):
								if (((ProfileViewModel)s).ProfileImageLocalPath != string.Empty
									&& ((ProfileViewModel)s).ProfileImageLocalPath != null)
								{
									MasterPage.DashboardMasterViewModel.ProfileImage = ((ProfileViewModel)s).ProfileImageLocalPath;
								}
								break;
							case nameof(ProfileViewModel.Fullname):
								var profileViewModel = (ProfileViewModel)s;
								if (profileViewModel.Fullname != string.Empty)
								{
									MasterPage.DashboardMasterViewModel.Fullname = profileViewModel.Fullname;
								}
								break;
						}
					};

					await Detail.Navigation.PushAsync(profilePage, true);
					break;
				case nameof(DashboardMasterViewModel.NotificationsTrigger):
					// Marshalled to the main thread.
					Device.BeginInvokeOnMainThread(async () =>
					{
						IsPresented = false;
						await Detail.Navigation.PushAsync(new NotificationsPage(), true);
					});
					break;
			}
		}

		private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem is DashboardMenuItem item)
			{
				// Throws if TargetType lacks a parameterless constructor or is not a Page.
				Page page = (Page)Activator.CreateInstance(item.TargetType);
				IsPresented = false;
				await Detail.Navigation.PushAsync(page, true);
				// Clearing the selection lets the same item be chosen again. The null selection
				// raises this handler once more, and the pattern check above skips it.
				MasterPage.ListView.SelectedItem = null;
			}
		}
	}
}
