/*
 * A registrant passed in from the area pages seeds the form, and each field edit is kept in a
 * backing field with a change notice. SignUpCommand runs SignUp, which validates the fields in
 * order, copies them back onto that same Registrant object and posts it through RegistrationAPI.
 * The two picker indexes are turned into the DialingCode and RegistrationReference strings that
 * are actually sent. IsBusy is set around the post and drives the command's CanExecute and
 * CanFocusOnOthers.
 */
using System;
using System.Collections.Generic;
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
    /// Registers a customer at the building chosen before (or the served place given in the areas
    /// feedback), then shows RegistrationSuccessPage over Login.
    /// </summary>
    public class SignUpViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;
        /// <summary>
        /// This is the object that gets filled in; only the fields SignUp overwrites change, so
        /// whatever area and building fields it already carries are sent unchanged.
        /// </summary>
        readonly Registrant Registrant;

        public SignUpViewModel(INavigation oNavigation, Registrant oRegistrant)
        {
            Navigation = oNavigation;
            Registrant = oRegistrant;
            // Only the names and the email are taken from the registrant. A null email becomes
            // empty because the email check below compares with String.Empty and would let null
            // through.
            BuildingName = oRegistrant.BuildingName;
            Firstname = oRegistrant.Firstname;
            Lastname = oRegistrant.Lastname;
            Email = oRegistrant.Email ?? String.Empty;
            // DialingCodeIndex keeps its default 0, which matches this first entry, so the picker
            // and the code agree from the start without the index setter running.
            DialingCode = ListDialingCode[0].Code;

            SignUpCommand = new Command(async () => {
                await SignUp();
            }, () => {
                return !IsBusy;
            });
        }

        public Command SignUpCommand { get; }

        /// <summary>
        /// Static, so every instance shares it; the order matters because DialingCodeIndex is a
        /// position in this list.
        /// </summary>
        public static readonly List<DialingCode> DialingCodes = new List<DialingCode>
        {
            new DialingCode { Country = "Philippines", Code = "+63" },
            new DialingCode { Country = "Singapore", Code = "+65" },
            new DialingCode { Country = "Hong Kong", Code = "+852" },
            new DialingCode { Country = "Japan", Code = "+81" },
            new DialingCode { Country = "United States", Code = "+1" }
        };

        public List<DialingCode> ListDialingCode => DialingCodes;

        /// <summary>
        /// Per instance, unlike the dialing codes. RegistrationReferenceIndex starts at -1, so
        /// nothing is chosen and RegistrationReference stays empty unless the customer picks one.
        /// </summary>
        public List<RegistrationReference> ListRegistrationReference { get; } = new List<RegistrationReference>
        {
            new RegistrationReference { Reference = "Facebook" },
            new RegistrationReference { Reference = "Google" },
            new RegistrationReference { Reference = "Friend or Family" },
            new RegistrationReference { Reference = "Building Administration" },
            new RegistrationReference { Reference = "Others" }
        };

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
                CanFocusOnOthers = !_isBusy;
                OnPropertyChanged("IsBusy");
                // Disables SignUpCommand for the whole server call and enables it again when
                // IsBusy is cleared.
                SignUpCommand.ChangeCanExecute();
            }
        }

        string _buildingName;
        public string BuildingName
        {
            get { return _buildingName; }
            set { _buildingName = value; OnPropertyChanged("BuildingName"); }
        }

        string _firstName;
        public string Firstname
        {
            get { return _firstName; }
            set { _firstName = value; OnPropertyChanged("Firstname"); }
        }

        string _lastName;
        public string Lastname
        {
            get { return _lastName; }
            set { _lastName = value; OnPropertyChanged("Lastname"); }
        }

        string _username = String.Empty;
        public string Username
        {
            get { return _username; }
            set { _username = value; OnPropertyChanged("Username"); }
        }

        string _email = String.Empty;
        public string Email
        {
            get { return _email; }
            set { _email = value; OnPropertyChanged("Email"); }
        }

        int _dialingCodeIndex;
        public int DialingCodeIndex
        {
            get { return _dialingCodeIndex; }
            set
            {
                _dialingCodeIndex = value;
                OnPropertyChanged("DialingCodeIndex");
                // A picker with no selection gives -1; this check keeps the last code instead of
                // indexing the list. For example, index 2 gives "+852".
                if (_dialingCodeIndex >= 0)
                    DialingCode = ListDialingCode[_dialingCodeIndex].Code;
            }
        }

        string _dialingCode;
        public string DialingCode
        {
            get { return _dialingCode; }
            set { _dialingCode = value; OnPropertyChanged("DialingCode"); }
        }

        string _contactNumber = String.Empty;
        public string ContactNumber
        {
            get { return _contactNumber; }
            set { _contactNumber = value; OnPropertyChanged("ContactNumber"); }
        }

        int _registrationReferenceIndex = -1;
        public int RegistrationReferenceIndex
        {
            get { return _registrationReferenceIndex; }
            set
            {
                _registrationReferenceIndex = value;
                OnPropertyChanged("RegistrationReferenceIndex");
                // -1, the starting value, leaves RegistrationReference empty or as last picked; 3
                // gives "Building Administration".
                if (_registrationReferenceIndex >= 0)
                    RegistrationReference = ListRegistrationReference[_registrationReferenceIndex].Reference;
            }
        }

        string _registrationReference = String.Empty;
        public string RegistrationReference
        {
            get { return _registrationReference; }
            set { _registrationReference = value; OnPropertyChanged("RegistrationReference"); }
        }

        string _password = String.Empty;
        public string Password
        {
            get { return _password; }
            set { _password = value; OnPropertyChanged("Password"); }
        }

        string _confirmPassword = String.Empty;
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { _confirmPassword = value; OnPropertyChanged("ConfirmPassword"); }
        }

        /// <summary>
        /// Checks the fields in screen order; the first one that fails shows its alert and stops
        /// the sign-up.
        /// </summary>
        async Task SignUp()
        {
            // Uses IsNullOrEmpty because the names can arrive as null from the registrant, unlike
            // the fields that start as String.Empty.
            if (String.IsNullOrEmpty(_firstName))
            {
                await Application.Current.MainPage.DisplayAlert("Firstname Required",
                    "Please enter your first name.",
                    "OK");
                return;
            }

            if (String.IsNullOrEmpty(_lastName))
            {
                await Application.Current.MainPage.DisplayAlert("Lastname Required",
                    "Please enter your last name.",
                    "OK");
                return;
            }

            // Checks length only: a 3-character or 19-character name fails, while 8 and 18
            // characters pass.
            if (_username.Length < 8 || _username.Length > 18)
            {
                await Application.Current.MainPage.DisplayAlert("Username",
                    "Username must be 8 to 18 characters.",
                    "OK");
                return;
            }

            // Only an empty string fails here, and the email format is not checked.
            if (_email == String.Empty)
            {
                await Application.Current.MainPage.DisplayAlert("Email Required",
                    "Please enter your email address.",
                    "OK");
                return;
            }

            // The constructor already sets _dialingCode from the list, so an empty contact number
            // is what usually trips this check.
            if (String.IsNullOrEmpty(_dialingCode) || _contactNumber == String.Empty)
            {
                await Application.Current.MainPage.DisplayAlert("Contact Number Required",
                    "Please enter your contact number.",
                    "OK");
                return;
            }

            // Same 8-to-18 rule as the username, and checked before the match, so a short password
            // reports its length first.
            if (_password.Length < 8 || _password.Length > 18)
            {
                await Application.Current.MainPage.DisplayAlert("Password",
                    "Password must be 8 to 18 characters.",
                    "OK");
                return;
            }

            if (_password != _confirmPassword)
            {
                await Application.Current.MainPage.DisplayAlert("Confirm Password",
                    "Passwords do not match.",
                    "OK");
                return;
            }

            // Checked only after validation, so alerts can still appear while busy; a second run
            // that reaches this point during a post returns without posting again.
            if (IsBusy)
                return;

            IsBusy = true;

            // Writes onto the same Registrant instance given to the constructor, so any other
            // holder of that object sees the entered values too.
            Registrant.Firstname = _firstName;
            Registrant.Lastname = _lastName;
            Registrant.Username = _username;
            Registrant.Email = _email;
            Registrant.DialingCode = _dialingCode;
            Registrant.ContactNumber = _contactNumber;
            Registrant.RegistrationReference = _registrationReference;
            Registrant.Password = _password;

            await Utilities.CallServer(async () =>
            {
                // A false result gives no alert from this method and leaves the form as it is, so
                // the customer can edit it and try again.
                if (await RegistrationAPI.PostRegistration_Async(Registrant))
                {
                    // Not awaited, so IsBusy can be cleared before these run. The success page
                    // goes up as a modal first, then the stack beneath it drops to its root
                    // without animation.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushModalAsync(new RegistrationSuccessPage(), true);
                        await Navigation.PopToRootAsync(false);
                    });
                }
            });

            IsBusy = false;
        }
    }
}
