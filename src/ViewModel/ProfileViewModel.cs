/*
 * Loads the signed-in customer from CustomerAPI when constructed and copies the record into
 * bindable fields through ShowCustomer. On save it builds a new Customer from those fields and
 * sends it; on success it makes that the current record and notifies the menu by message. Photo
 * upload picks an image with CrossMedia, uploads its stream and points ProfileImage at the picked
 * file. Every server call goes through the local CallServer wrapper, whose IsBusy flag disables
 * the save, upload and cancel commands and clears CanFocusOnOthers while a call runs. Picker
 * indices feed Gender, Nationality and DialingCode, while ShowCustomer sets those strings
 * directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DALSATRA.Helpers;
using DALSATRA.Model;
using DALSATRA.Services;
using Plugin.Media;
using Xamarin.Forms;

namespace DALSATRA.ViewModel
{
    /// <summary>
    /// Shows and saves the signed-in customer's profile and photo, and opens change password,
    /// activity logs and account cancellation. Gender and birthdate can be set only while empty.
    /// </summary>
    public class ProfileViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;
        /// <summary>
        /// The last record loaded or saved. It is null until the first load succeeds and is
        /// replaced only after a successful edit; a save reads its ID, Email and DisplayImage from
        /// here.
        /// </summary>
        Customer Customer;

        public ProfileViewModel(INavigation oNavigation)
        {
            Navigation = oNavigation;

            SaveProfileCommand = new Command(async () => {
                await SaveProfile();
            }, () => {
                return !IsBusy;
            });

            UploadPhotoCommand = new Command(async () => {
                await CallServer(async () => {
                    var photo = await CrossMedia.Current.PickPhotoAsync();
                    // PickPhotoAsync gives null when the user backs out without choosing, so
                    // nothing is uploaded.
                    if (photo == null)
                        return;
                    // The using block disposes the picked file's stream once the upload call
                    // finishes or throws.
                    using (var stream = photo.GetStream())
                    {
                        // Both the shown image and the path used by the menu switch to the local
                        // file only after the server accepts the upload.
                        if (await CustomerAPI.UploadProfileImage_Async(stream, photo.Path))
                            ProfileImage = ProfileImageLocalPath = photo.Path;
                    }
                });
            }, () => {
                return !IsBusy;
            });

            // The two navigation commands have no CanExecute, so they stay enabled while IsBusy is
            // set. Change password reuses the reset-by-email page.
            NavigateToChangePasswordCommand = new Command(async () => {
                await Navigation.PushAsync(new ForgotPasswordPage(), true);
            });

            NavigateToActivityLogsCommand = new Command(async () => {
                await Navigation.PushAsync(new ActivityLogsPage(), true);
            });

            CancelAccountCommand = new Command(async () => {
                await CancelAccount();
            }, () => {
                return !IsBusy;
            });

            // Not awaited: the page shows at once and the fields follow on the main thread.
            CallServer(async () => {
                // A null result leaves the fields empty and Customer null, which makes SaveProfile
                // return without saving.
                Customer = await CustomerAPI.GetCustomer_Async();
                if (Customer != null)
                {
                    ShowCustomer();
                    // DisplayImage replaces the default picture only when a load returns a
                    // customer.
                    ProfileImage = Customer.DisplayImage;
                }
            });
        }

        public Command SaveProfileCommand { get; }
        public Command UploadPhotoCommand { get; }
        public Command NavigateToChangePasswordCommand { get; }
        public Command NavigateToActivityLogsCommand { get; }
        public Command CancelAccountCommand { get; }

        public string CheckIcon { get; set; } = "ic_check_white_24dp.png";

        /// <summary>
        /// The gender and nationality lists are fixed here; GenderIndex and NationalityIndex index
        /// straight into them.
        /// </summary>
        public List<string> ListGender { get; } = new List<string> { "Male", "Female" };

        public List<string> ListNationality { get; } = new List<string>
        {
            "Filipino", "Singaporean", "Chinese", "Japanese", "American", "Other"
        };

        /// <summary>
        /// Uses the static dialing code list kept on SignUpViewModel, so both pages offer the same
        /// codes.
        /// </summary>
        public List<DialingCode> ListDialingCode => SignUpViewModel.DialingCodes;

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool _canFocusOnOthers = true;
        public bool CanFocusOnOthers
        {
            get { return _canFocusOnOthers; }
            set { _canFocusOnOthers = value; OnPropertyChanged("CanFocusOnOthers"); }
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
                SaveProfileCommand.ChangeCanExecute();
                UploadPhotoCommand.ChangeCanExecute();
                CancelAccountCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Starts as the bundled default picture; the string converts to an ImageSource implicitly.
        /// </summary>
        ImageSource _profileImage = "defaultimage.jpg";
        public ImageSource ProfileImage
        {
            get { return _profileImage; }
            set { _profileImage = value; OnPropertyChanged("ProfileImage"); }
        }

        /// <summary>
        /// The uploaded photo's file; the menu shows it (see Dashboard).
        /// </summary>
        string _profileImageLocalPath;
        public string ProfileImageLocalPath
        {
            get { return _profileImageLocalPath; }
            set { _profileImageLocalPath = value; OnPropertyChanged("ProfileImageLocalPath"); }
        }

        /// <summary>
        /// The saved name; the menu shows it (see Dashboard).
        /// </summary>
        string _fullname;
        public string Fullname
        {
            get { return _fullname; }
            set { _fullname = value; OnPropertyChanged("Fullname"); }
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

        string _username;
        public string Username
        {
            get { return _username; }
            set { _username = value; OnPropertyChanged("Username"); }
        }

        string _email;
        public string Email
        {
            get { return _email; }
            set { _email = value; OnPropertyChanged("Email"); }
        }

        int _genderIndex = -1;
        public int GenderIndex
        {
            get { return _genderIndex; }
            set
            {
                _genderIndex = value;
                OnPropertyChanged("GenderIndex");
                // A picker index of -1 means nothing is chosen and leaves Gender as it was. Index
                // 1, for example, sets Gender to "Female".
                if (_genderIndex >= 0)
                    Gender = ListGender[_genderIndex];
            }
        }

        string _gender;
        public string Gender
        {
            get { return _gender; }
            set { _gender = value; OnPropertyChanged("Gender"); }
        }

        bool _isGenderEditMode;
        public bool IsGenderEditMode
        {
            get { return _isGenderEditMode; }
            set
            {
                _isGenderEditMode = value;
                OnPropertyChanged("IsGenderEditMode");
                OnPropertyChanged("IsGenderViewMode");
            }
        }

        public bool IsGenderViewMode => !_isGenderEditMode;

        /// <summary>
        /// Set by the date picker (or the load); BirthDateDisplay stays empty until then.
        /// </summary>
        DateTime _birthDate = DateTime.Today;
        public DateTime BirthDate
        {
            get { return _birthDate; }
            set
            {
                // Every set, including the one made by the load, refreshes BirthDateDisplay. The
                // display shows the full month name, the day without a leading zero, a comma and
                // the four-digit year.
                _birthDate = value;
                OnPropertyChanged("BirthDate");
                BirthDateDisplay = _birthDate.ToString("MMMM d, yyyy");
            }
        }

        string _birthDateDisplay = String.Empty;
        public string BirthDateDisplay
        {
            get { return _birthDateDisplay; }
            set { _birthDateDisplay = value; OnPropertyChanged("BirthDateDisplay"); }
        }

        bool _isBirthdateEditMode;
        public bool IsBirthdateEditMode
        {
            get { return _isBirthdateEditMode; }
            set
            {
                _isBirthdateEditMode = value;
                OnPropertyChanged("IsBirthdateEditMode");
                OnPropertyChanged("IsBirthdateViewMode");
            }
        }

        public bool IsBirthdateViewMode => !_isBirthdateEditMode;

        int _nationalityIndex = -1;
        public int NationalityIndex
        {
            get { return _nationalityIndex; }
            set
            {
                _nationalityIndex = value;
                OnPropertyChanged("NationalityIndex");
                // Same mapping as GenderIndex; for example, index 5 gives "Other".
                if (_nationalityIndex >= 0)
                    Nationality = ListNationality[_nationalityIndex];
            }
        }

        string _nationality;
        public string Nationality
        {
            get { return _nationality; }
            set { _nationality = value; OnPropertyChanged("Nationality"); }
        }

        int _dialingCodeIndex = -1;
        public int DialingCodeIndex
        {
            get { return _dialingCodeIndex; }
            set
            {
                _dialingCodeIndex = value;
                OnPropertyChanged("DialingCodeIndex");
                // Stores only the chosen entry's Code.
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

        string _contactNumber;
        public string ContactNumber
        {
            get { return _contactNumber; }
            set { _contactNumber = value; OnPropertyChanged("ContactNumber"); }
        }

        void ShowCustomer()
        {
            Firstname = Customer.Firstname;
            Lastname = Customer.Lastname;
            Username = Customer.Username;
            Email = Customer.Email;
            Gender = Customer.Gender;
            // Recomputed on every ShowCustomer call, including after a save, so once a gender is
            // saved the field switches to view mode.
            IsGenderEditMode = String.IsNullOrEmpty(Customer.Gender);
            // A null birthdate does not set BirthDate here, so BirthDateDisplay is not filled by
            // this call; SaveProfile reads an empty display as no birthdate.
            if (Customer.Birthdate != null)
                BirthDate = Customer.Birthdate.Value;
            IsBirthdateEditMode = Customer.Birthdate == null;
            Nationality = Customer.Nationality;
            DialingCode = Customer.DialingCode;
            ContactNumber = Customer.ContactNumber;
            // First and last name are joined by one space; a null part adds nothing, because
            // string concatenation treats null as empty.
            Fullname = Customer.Firstname + " " + Customer.Lastname;
        }

        /// <summary>
        /// Checks the required fields in screen order; the first empty one shows its alert and
        /// stops the save.
        /// </summary>
        async Task SaveProfile()
        {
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

            if (String.IsNullOrEmpty(_username))
            {
                await Application.Current.MainPage.DisplayAlert("Username Required",
                    "Please enter your username.",
                    "OK");
                return;
            }

            // The contact check needs both a dialing code and a number; if either one is empty,
            // the save stops.
            if (String.IsNullOrEmpty(_dialingCode) || String.IsNullOrEmpty(_contactNumber))
            {
                await Application.Current.MainPage.DisplayAlert("Contact Number Required",
                    "Please enter your contact number.",
                    "OK");
                return;
            }

            // Nothing to save until the profile has loaded.
            if (Customer == null)
                return;

            await CallServer(async () => {
                // Email and DisplayImage are copied from the loaded record, so this save does not
                // change them. Birthdate is sent as null while BirthDateDisplay is still empty,
                // meaning no date was picked or loaded.
                var oCustomer = new Customer
                {
                    CustomerID = Customer.CustomerID,
                    Firstname = _firstName,
                    Lastname = _lastName,
                    Username = _username,
                    Email = Customer.Email,
                    Gender = _gender,
                    Birthdate = _birthDateDisplay == String.Empty ? (DateTime?)null : _birthDate,
                    Nationality = _nationality,
                    DialingCode = _dialingCode,
                    ContactNumber = _contactNumber,
                    DisplayImage = Customer.DisplayImage
                };

                if (await CustomerAPI.EditCustomer_Async(oCustomer))
                {
                    // The local record and fields change only after the server accepts the edit.
                    // ShowCustomer then recomputes Fullname and both edit modes from the saved
                    // values.
                    Customer = oCustomer;
                    ShowCustomer();
                    // The menu reloads its header from the server on this message.
                    MessagingCenter.Send("Profile", "UpdateProfile");
                    await Application.Current.MainPage.DisplayAlert("Profile", "You have successfully updated your profile.", "OK");
                }
            });
        }

        async Task CancelAccount()
        {
            // Declining returns before any server call or busy state.
            if (!await Application.Current.MainPage.DisplayAlert("Cancel My Account",
                "Are you sure you want to cancel your account? You will no longer be able to sign in.",
                "Yes", "No"))
                return;

            await CallServer(async () => {
                if (await CustomerAPI.CancelAccount_Async())
                {
                    // The alert is awaited before Utilities.DisposeSession runs, so the user sees
                    // the message first. Both steps run on the main thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert("Info", "Your account has been cancelled.", "OK");
                        Utilities.DisposeSession();
                    });
                }
            });
        }

        /// <summary>
        /// Runs one server call while busy, with the connection check and the usual alerts.
        /// </summary>
        async Task CallServer(Func<Task> call)
        {
            // A call made while another one runs is dropped, not queued, so the caller's work
            // silently does not happen.
            if (IsBusy)
                return;

            IsBusy = true;

            await Utilities.CallServer(call);

            // Resetting IsBusy through its setter re-enables the three gated commands and sets
            // CanFocusOnOthers back to true.
            IsBusy = false;
        }
    }
}
