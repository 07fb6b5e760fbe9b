/*
 * Stores login and account values in application properties and decrypts them again on read, using
 * the user mode to decide which of Sin and Pin is kept. Every value except Password goes through
 * the static Crypto AES helpers with the class constant as key, while Password goes through the
 * injected encryptor. The Authenticate and IsValid methods read these properties, so each call
 * decrypts the stored value again.
 */
using System;
using BrivaVan.Interfaces;
using BrivaVan.Utilities;

namespace BrivaVan.Settings
{
    class Credentials : ICredentials
    {
        /// <summary>
        /// Key passed to Crypto.EncryptAes and Crypto.DecryptAes for Sin, Pin, Username and
        /// ObnedorCode.
        /// </summary>
        private const string SECRET_PASSWORD = "SECRET_PASSWORD_PLACEHOLDER";

        private readonly IConfigurationManager _configurationManager;
        private readonly IApplicationProperties _applicationProperties;
        /// <summary>
        /// Used only for Password, so GetEncryptedPassword returns ciphertext in this encryptor's
        /// format rather than Crypto's.
        /// </summary>
        private readonly IEncryptor _aesEncryptor;

        public Credentials(IConfigurationManager configurationManager, IApplicationProperties applicationProperties, IEncryptor aesEncryptor)
        {
            _configurationManager = configurationManager;
            _applicationProperties = applicationProperties;
            _aesEncryptor = aesEncryptor;
        }

        /// <summary>
        /// Sin is kept only in Multi mode: in other modes the setter stores an encrypted empty
        /// string, and the getter returns empty whatever is stored.
        /// </summary>
        public string Sin
        {
            get {
                if (_configurationManager.AppUserMode == UserMode.Multi && _applicationProperties.ContainsKey("Sin"))
                    return Crypto.DecryptAes((string)_applicationProperties.GetValueForKey("Sin"), SECRET_PASSWORD);
                return string.Empty;
            }
            set {
                if (_configurationManager.AppUserMode == UserMode.Multi)
                    _applicationProperties.SaveProperty("Sin", Crypto.EncryptAes(value.Trim(), SECRET_PASSWORD), true);
                else
                    _applicationProperties.SaveProperty("Sin", Crypto.EncryptAes(string.Empty, SECRET_PASSWORD), true);
            }
        }

        /// <summary>
        /// Pin is the reverse of Sin: it is kept only outside Multi mode, and in Multi mode the
        /// setter stores an encrypted empty string.
        /// </summary>
        public string Pin
        {
            get
            {
                if (_configurationManager.AppUserMode != UserMode.Multi && _applicationProperties.ContainsKey("Pin"))
                    return Crypto.DecryptAes((string)_applicationProperties.GetValueForKey("Pin"), SECRET_PASSWORD);
                return string.Empty;
            }
            set
            {
                if (_configurationManager.AppUserMode == UserMode.Multi)
                    _applicationProperties.SaveProperty("Pin", Crypto.EncryptAes(string.Empty, SECRET_PASSWORD), true);
                else
                    _applicationProperties.SaveProperty("Pin", Crypto.EncryptAes(value.Trim(), SECRET_PASSWORD), true);
            }
        }

        public string Password
        {
            get {
                if (_applicationProperties.ContainsKey("Password"))
                    return _aesEncryptor.Decrypt((string)_applicationProperties.GetValueForKey("Password"));
                return string.Empty;
            }
            // The value is trimmed before encrypting, so it must not be null.
            set { _applicationProperties.SaveProperty("Password", _aesEncryptor.Encrypt(value.Trim()), true); }
        }
        public string Username
        {
            get {
                if (_applicationProperties.ContainsKey("Username"))
                    return Crypto.DecryptAes((string)_applicationProperties.GetValueForKey("Username"), SECRET_PASSWORD);
                return string.Empty;
            }
            set { _applicationProperties.SaveProperty("Username", Crypto.EncryptAes(value.Trim(), SECRET_PASSWORD), true); }
        }
        public string ObnedorCode
        {
            get
            {
                if (_applicationProperties.ContainsKey("ObnedorCode"))
                    return Crypto.DecryptAes((string)_applicationProperties.GetValueForKey("ObnedorCode"), SECRET_PASSWORD);
                return string.Empty;
            }
            set
            {
                // Unlike the other setters, null or empty input is accepted and saved as an
                // encrypted empty string.
                var obnedorCode = (string.IsNullOrEmpty(value)) ? string.Empty : value.Trim();
                _applicationProperties.SaveProperty("ObnedorCode", Crypto.EncryptAes(obnedorCode, SECRET_PASSWORD), true);
            }
        }

        /// <summary>
        /// Compares ordinally and case-sensitively with the decrypted Pin; in Multi mode Pin is
        /// empty, so only an empty pin matches.
        /// </summary>
        public bool AuthenticatePin(string pin)
        {
            return pin.Equals(Pin);
        }

        public bool AuthenticatePassword(string password)
        {
            return password.Equals(Password);
        }

        /// <summary>
        /// Returns the stored ciphertext as is, without decrypting it.
        /// </summary>
        public string GetEncryptedPassword()
        {
            if (_applicationProperties.ContainsKey("Password"))
                return (string)_applicationProperties.GetValueForKey("Password");
            return string.Empty;
        }

        /// <summary>
        /// Reading Pin twice decrypts twice; in Multi mode this is false, since the Pin getter
        /// returns empty there.
        /// </summary>
        public bool IsValidPin()
        {
            return Pin != null && Pin.Length != 0;
        }

        public bool IsValidPassword()
        {
            return Password != null && Password.Length != 0;
        }

        /// <summary>
        /// Matches against the decrypted Username, which is empty when no value has been saved.
        /// </summary>
        public bool AuthenticateUsername(string username)
        {
            return username.Equals(Username);
        }
    }
}
