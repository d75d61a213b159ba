/*
 * Holds one account's login identifier, password and subscription state, and exposes static
 * properties that read and write login data through BasePage.PreferencesHelper under fixed keys.
 * Constructing an instance writes the identifier, password, first name and last name to those
 * preferences, so the static getters return the values from the most recently constructed account.
 * HasStoredLoginInfo combines two of those reads to report whether saved credentials exist.
 */
using TalreLia.pages;

namespace TalreLia.notlicencie
{
    public class AccountInfo
    {
        /// <summary>
        /// Every new instance starts with SubscriptionState NONE and overwrites the four stored
        /// strings. The static setters for those strings are private, so within this class only
        /// this constructor writes them.
        /// </summary>
        public AccountInfo(string identifier, string password, string firstName, string lastName)
        {
            Identifier = identifier;
            Password = password;

            SubscriptionState = MenuPage.SubscriptionState.NONE;

            StoredIdentifier = identifier;
            StoredPassword = password;

            StoredNotLicencieFirstName = firstName;
            StoredNotLicencieLastName = lastName;
        }

        public string Identifier
        {
            get;
        }

        public string Password
        {
            get;
        }

        public MenuPage.SubscriptionState SubscriptionState
        {
            get;
            set;
        }

        /// <summary>
        /// The getter passes null as the default, so it returns null when nothing has been stored
        /// under the key.
        /// </summary>
        public static string StoredNotLicencieFirstName
        {
            get
            {
                return BasePage.PreferencesHelper.GetStringFromPrefs("stored_not_licencie_first_name_key", null);
            }
            private set
            {
                BasePage.PreferencesHelper.StoreStringInPrefs("stored_not_licencie_first_name_key", value);
            }
        }

        public static string StoredNotLicencieLastName
        {
            get
            {
                return BasePage.PreferencesHelper.GetStringFromPrefs("stored_not_licencie_last_name_key", null);
            }
            private set
            {
                BasePage.PreferencesHelper.StoreStringInPrefs("stored_not_licencie_last_name_key", value);
            }
        }

        public static string StoredIdentifier
        {
            get
            {
                return BasePage.PreferencesHelper.GetStringFromPrefs("stored_licencie_or_not_licencie_account_id_key", null);
            }
            private set
            {
                BasePage.PreferencesHelper.StoreStringInPrefs("stored_licencie_or_not_licencie_account_id_key", value);
            }
        }

        public static string StoredPassword
        {
            get
            {
                return BasePage.PreferencesHelper.GetStringFromPrefs("stored_licencie_or_not_licencie_password_key", null);
            }
            private set
            {
                BasePage.PreferencesHelper.StoreStringInPrefs("stored_licencie_or_not_licencie_password_key", value);
            }
        }

        /// <summary>
        /// Defaults to true when the key was never written, so an account reads as not licencie
        /// until something stores false.
        /// </summary>
        public static bool StoredIsNotLicencie
        {
            get
            {
                return BasePage.PreferencesHelper.GetBooleanFromPrefs("is_not_licencie_account_key", true);
            }
            set
            {
                BasePage.PreferencesHelper.StoreBooleanInPrefs("is_not_licencie_account_key", value);
            }
        }

        /// <summary>
        /// Defaults to false when the key was never written.
        /// </summary>
        public static bool RememberAccountInfo
        {
            get
            {
                return BasePage.PreferencesHelper.GetBooleanFromPrefs("remember_licencie_or_not_licencie_account_key", false);
            }
            set
            {
                BasePage.PreferencesHelper.StoreBooleanInPrefs("remember_licencie_or_not_licencie_account_key", value);
            }
        }

        /// <summary>
        /// True only when both the stored identifier and the stored password are non-null. An empty
        /// string still counts as stored.
        /// </summary>
        public static bool HasStoredLoginInfo
        {
            get
            {
                return StoredIdentifier != null && StoredPassword != null;
            }
        }
    }
}
