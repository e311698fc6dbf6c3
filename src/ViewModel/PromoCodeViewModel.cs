/*
 * Lets the user apply or drop a promo code by asking the server to price the shared BookingAmount
 * again. The constructor fills PromoCode and HasPromo from the incoming amount. Both commands lead
 * to ApplyPromoCode: it writes the code into BookingAmount and calls BookingAPI.GetBookingAmount.
 * On a non-null summary it records ValidatedPromoCode, BookingAmountSummary and HasAddedPromo,
 * then pops the page. IsBusy allows one request at a time and disables both commands while it
 * runs.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DALSATRA.Helpers;
using DALSATRA.Model;
using DALSATRA.Services;
using Xamarin.Forms;

namespace DALSATRA.ViewModel
{
    /// <summary>
    /// Checks a promo code by pricing the booking with it. The back end refuses an unknown code.
    /// REMOVE prices the booking without a code. Either way the result reaches the booking form
    /// through HasAddedPromo, ValidatedPromoCode and BookingAmountSummary.
    /// </summary>
    public class PromoCodeViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;
        /// <summary>
        /// ApplyPromoCode sets PromoCode on this object before each request and leaves it set
        /// whether or not a summary comes back.
        /// </summary>
        readonly BookingAmount BookingAmount;

        public PromoCodeViewModel(INavigation oNavigation, BookingAmount bookingAmount)
        {
            Navigation = oNavigation;
            BookingAmount = bookingAmount;
            PromoCode = bookingAmount.PromoCode;
            // A null or empty code gives false; any other string, even whitespace, gives true.
            HasPromo = !String.IsNullOrEmpty(bookingAmount.PromoCode);

            AddPromoCodeCommand = new Command(async () => {
                await AddPromoCode();
            }, () => {
                return !IsBusy;
            });
            RemovePromoCodeCommand = new Command(async () => {
                // Removal sends String.Empty, not null, and goes straight to ApplyPromoCode, so
                // AddPromoCode's empty-code alert is skipped.
                await ApplyPromoCode(String.Empty);
            }, () => {
                return !IsBusy;
            });
        }

        public Command AddPromoCodeCommand { get; }
        public Command RemovePromoCodeCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool _canFocusOnOthers = true;
        public bool CanFocusOnOthers
        {
            get { return _canFocusOnOthers; }
            set
            {
                _canFocusOnOthers = value;
                OnPropertyChanged("CanFocusOnOthers");
            }
        }

        bool _isBusy = false;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                // Other inputs lose focus for the length of a request and get it back when IsBusy
                // returns to false.
                CanFocusOnOthers = !_isBusy;
                OnPropertyChanged("IsBusy");
                // ChangeCanExecute makes bound controls re-read the !IsBusy predicates, so both
                // buttons are disabled while a request runs.
                AddPromoCodeCommand.ChangeCanExecute();
                RemovePromoCodeCommand.ChangeCanExecute();
            }
        }

        string _promoCode;
        public string PromoCode
        {
            get { return _promoCode; }
            set
            {
                _promoCode = value;
                OnPropertyChanged("PromoCode");
            }
        }

        bool _hasPromo;
        public bool HasPromo
        {
            get { return _hasPromo; }
            set
            {
                _hasPromo = value;
                OnPropertyChanged("HasPromo");
            }
        }

        /// <summary>
        /// Holds the code used by the last successful pricing. It can differ from PromoCode, which
        /// tracks what the user typed. A successful REMOVE sets it back to empty.
        /// </summary>
        public string ValidatedPromoCode { get; set; } = String.Empty;

        /// <summary>
        /// Set just before HasAddedPromo, so a listener on HasAddedPromo already sees the new
        /// summary.
        /// </summary>
        public BookingAmountSummary BookingAmountSummary { get; set; }

        bool _hasAddedPromo;
        public bool HasAddedPromo
        {
            get { return _hasAddedPromo; }
            set
            {
                _hasAddedPromo = value;
                OnPropertyChanged("HasAddedPromo");
            }
        }

        async Task AddPromoCode()
        {
            // Reads the backing field. Null or empty shows the alert and sends nothing;
            // whitespace-only text passes through to the server.
            if (String.IsNullOrEmpty(_promoCode))
            {
                await Application.Current.MainPage.DisplayAlert("Promo Code Required",
                    "Please enter a promo code.",
                    "OK");
                return;
            }

            await ApplyPromoCode(_promoCode);
        }

        /// <summary>
        /// An empty code removes the promo.
        /// </summary>
        async Task ApplyPromoCode(string promoCode)
        {
            // This second guard also stops calls that arrive before the commands' CanExecute has
            // been re-read.
            if (IsBusy)
                return;

            IsBusy = true;

            BookingAmount.PromoCode = promoCode;

            await Utilities.CallServer(async () =>
            {
                BookingAmountSummary bookingAmountSummary = await BookingAPI.GetBookingAmount(BookingAmount);

                // On a null summary, ValidatedPromoCode, BookingAmountSummary and HasAddedPromo
                // keep their old values and the page stays open.
                if (bookingAmountSummary != null)
                {
                    ValidatedPromoCode = promoCode;
                    BookingAmountSummary = bookingAmountSummary;
                    // Set to true after removal as well. The setter does not compare values, so
                    // every success raises PropertyChanged again.
                    HasAddedPromo = true;

                    await Navigation.PopAsync(true);
                }
            });

            // Runs once CallServer returns, whether or not the page was popped.
            IsBusy = false;
        }
    }
}
