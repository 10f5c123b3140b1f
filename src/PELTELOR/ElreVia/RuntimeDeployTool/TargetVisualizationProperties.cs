/*
 * Exposes the target visualization's login and startup settings for a property grid and writes
 * them back to a cfg file on the device. The constructor reads the file's lines, extracts host,
 * user, application and password, and sets the properties before initFinished is true, so loading
 * does not mark the object dirty. Each setter calls validate, which enables or disables saving
 * through the callback. Save merges the current values into the kept lines and writes the whole
 * file back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class TargetVisualizationProperties : IEditableProperties
    {
        private bool hasObfuscatedPassword;
        private string configFilePath;
        private string initialPassword;
        private Action<bool> setSaveEnabled;
        /// <summary>
        /// All lines of the file are kept so that Save can hand them to UpdateSettingLines and
        /// write the full list back.
        /// </summary>
        private List<string> settingFileLines = new List<string>();
        private bool initFinished;
        private bool isDirty;

        /// <summary>
        /// Set to false when reading failed, in which case TargetVisualization returns no editor.
        /// </summary>
        public bool readSettingsSuccess = true;
        public TargetVisualizationProperties(string configFilePath, Action<bool> setSaveEnabled)
        {
            Application.UseWaitCursor = true;
            this.configFilePath = configFilePath;
            // The callback is called from validate during construction, so it must not be null.
            this.setSaveEnabled = setSaveEnabled;

            try
            {
                settingFileLines = Device.DeviceManager.GetFileContent(configFilePath);

                string host;
                string user;
                string app;
                string pw;

                TargetVisuUtils.ExtractVisuSettings(settingFileLines, out hasObfuscatedPassword, out host, out user, out app, out pw);

                ElreviaUser = user;
                // initialPassword is set before ElreviaPassword so that the setter sees no change
                // and leaves HasModifiedPassword false after loading.
                initialPassword = pw;
                ElreviaPassword = pw;
                HostName = host;
                ApplicationName = app;
            }
            catch (Exception)
            {
                UpdateMessage.ShowMessage(Resources.Error_TV_ReadSettings, Core.Messages.Severity.Error);
                // On failure all values are empty, and validate then disables saving because
                // RequestSettingsOnStart is still unset and reads as false.
                readSettingsSuccess = false;
                ElreviaUser = "";
                initialPassword = "";
                ElreviaPassword = "";
                HostName = "";
                ApplicationName = "";
            }

            Application.UseWaitCursor = false;
            // With isInit, a file that already holds all four values sets RequestSettingsOnStart
            // to false. Because initFinished is still false, this does not mark the object dirty.
            validate(true);

            initFinished = true;
        }

        public string GetErrorProviderText()
        {
            return string.Format(Resources.Error_SaveConfigDisabledTV, Resources.ConfigureTV_RequestOnStartLabel, Resources.Text_Yes);
        }

        public bool Save()
        {
            TargetVisuUtils.UpdateSettingLines(settingFileLines, ApplicationName, ElreviaPassword, ElreviaUser, HostName, RequestSettingsOnStart, HasModifiedPassword, hasObfuscatedPassword);
            // The dirty flag is cleared before writing, so it stays cleared even if SetFileContent
            // returns false.
            isDirty = false;
            return Device.DeviceManager.SetFileContent(settingFileLines, configFilePath);
        }

        public bool IsDirty()
        {
            return isDirty;
        }

        private void validate(bool isInit = false)
        {
            // A null value makes its ?. comparison false, so null counts as empty. For example,
            // user "admin" with password and application set but host "" gives false, and saving
            // is then enabled only if RequestSettingsOnStart is true.
            bool allFilled = ElreviaPassword?.Length > 0 && ElreviaUser?.Length > 0 && ApplicationName?.Length > 0 && HostName?.Length > 0;
            if (isInit && allFilled)
                RequestSettingsOnStart = false;
            if (RequestSettingsOnStart)
                setSaveEnabled(true);
            else
                setSaveEnabled(allFilled);

        }

        [LocalizedDisplayName("ConfigureTV_ElreviaUserLabel")]
        [CategoryLocalizer("ConfigureTV_PropertyGrid_Category_TV", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTV_PropertyGrid_Description_ElreviaUser", typeof(Resources))]
        public string ElreviaUser
        {
            get
            {
                return GeneralUtils.EmptyIfNull(_user);
            }
            set
            {
                if (initFinished)
                {
                    isDirty = true;
                }
                _user = value;
                validate();
            }
        }
        private string _user;

        [LocalizedDisplayName("ConfigureTV_ElreviaPasswordLabel")]
        [PasswordPropertyText(true)]
        [CategoryLocalizer("ConfigureTV_PropertyGrid_Category_TV", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTV_PropertyGrid_Description_ElreviaPassword", typeof(Resources))]
        public string ElreviaPassword
        {
            get
            {
                // Unlike the other getters, this one returns the stored value without turning null
                // into an empty string.
                return _password;
            }
            set
            {
                _password = value;
                // Recomputed on every set, so typing the initial password back clears
                // HasModifiedPassword, but isDirty stays true once it has been set.
                HasModifiedPassword = value != initialPassword;
                if (HasModifiedPassword)
                {
                    isDirty = true;
                }
                validate();
            }
        }
        private string _password = "";

        [LocalizedDisplayName("ConfigureTV_HostNameLabel")]
        [CategoryLocalizer("ConfigureTV_PropertyGrid_Category_TV", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTV_PropertyGrid_Description_Host", typeof(Resources))]
        public string HostName
        {
            get
            {
                return GeneralUtils.EmptyIfNull(_host);
            }
            set
            {
                if (initFinished)
                {
                    isDirty = true;
                }
                _host = value;
                validate();
            }
        }
        private string _host;

        [LocalizedDisplayName("ConfigureTV_AppNameLabel")]
        [CategoryLocalizer("ConfigureTV_PropertyGrid_Category_TV", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTV_PropertyGrid_Description_ApplicationName", typeof(Resources))]
        public string ApplicationName
        {
            get
            {
                return GeneralUtils.EmptyIfNull(_application);
            }
            set
            {
                if (initFinished)
                {
                    isDirty = true;
                }
                _application = value;
                validate();
            }
        }
        private string _application;

        [LocalizedDisplayName("ConfigureTV_RequestOnStartLabel")]
        [CategoryLocalizer("ConfigureTV_PropertyGrid_Category_TV", typeof(Resources))]
        [DescriptionLocalizer("ConfigureTV_PropertyGrid_Description_RequestSettings", typeof(Resources))]
        [TypeConverter(typeof(LocalizedBooleanConverter))]
        public bool RequestSettingsOnStart
        {
            get
            {
                // An unset value reads as false.
                if (!_requestOnStart.HasValue)
                    return false;
                return _requestOnStart.Value;
            }
            set
            {
                if (initFinished)
                {
                    isDirty = true;
                }
                _requestOnStart = (bool?)value;
                validate();
            }
        }
        private bool? _requestOnStart;

        [Browsable(false)]
        public bool HasModifiedPassword { get; set; }
    }
}
