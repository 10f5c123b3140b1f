namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    public static class AddNewInstanceFormUtil
    {
        #region Members
        /// <summary>
        /// Names need at least two characters: they start with a letter or digit, followed by
        /// letters, digits, '_', '.' or '-'.
        /// </summary>
        private static string namePattern = @"^[a-zA-Z0-9][a-zA-Z0-9_.-]+$";
        /// <summary>
        /// Splits off a trailing number. The optional group 1 is a prefix whose third and later
        /// characters are not digits, e.g. "plc7" gives "plc" and "7".
        /// </summary>
        private static Regex instanceNameWithNr = new Regex(@"^([a-zA-Z0-9][a-zA-Z0-9_.-][a-zA-Z_.-]+)?([0-9]+)$");

        /// <summary>
        /// The validate instance name result.
        /// </summary>
        public enum ValidateInstanceNameResult
        {
            /// <summary>The success.</summary>
            Success,

            /// <summary>
            /// The error missing.
            /// </summary>
            Error_Missing,

            /// <summary>
            /// The error invalid.
            /// </summary>
            Error_Invalid,

            /// <summary>
            /// The error exists.
            /// </summary>
            Error_Exists
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Validates the name of the given instance name and checks for its validity.
        /// </summary>
        /// <param name="instanceName">The instance name.</param>
        /// <param name="instanceNames"> List of the other instance names.</param>
        /// <param name="error">Error message on failure.</param>
        /// <returns>
        /// Returns success when the instance name is valid otherwise the cause of error.
        /// </returns>
        public static ValidateInstanceNameResult validate_instancename(string instanceName, List<string> instanceNames, out string error)
        {
            if (instanceName == "" || instanceName == string.Empty)
            {
                error = Resources.Error_InvalidInstancename;
                return ValidateInstanceNameResult.Error_Missing;
            }
            
            if (!Regex.Match(instanceName, namePattern).Success)
            {
                error = Resources.Error_InvalidInstancename2;
                return ValidateInstanceNameResult.Error_Invalid;
            }

            if (instanceNames.Count != 0)
            {
                // duplicate check
                foreach (string name in instanceNames)
                {
                    // The comparison is exact and case-sensitive, so "Plc1" and "plc1" can both
                    // exist.
                    if (instanceName == name)
                    {
                        error = Resources.Error_InvalidInstancename3;
                        return ValidateInstanceNameResult.Error_Exists;
                    }
                }
            }

            error = null;
            return ValidateInstanceNameResult.Success;
        }

        /// <summary>
        /// Proposes the name of the instance.
        /// </summary>
        /// <param name="instanceName">The instance name.</param>
        /// <param name="instanceNames">List of the other instance names.</param>
        /// <returns>Proposed name.</returns>
        public static string propose_instancename(string instanceName, List<string> instanceNames)
        {
            string error = "";
            var result = validate_instancename(instanceName, instanceNames, out error);

            // Repeats until the name is free. An Error_Invalid result also ends the loop, and that
            // name is returned as it is.
            while (result != ValidateInstanceNameResult.Success && result != ValidateInstanceNameResult.Error_Invalid)
            {
                Match matchingPattern = instanceNameWithNr.Match(instanceName);
                if (matchingPattern.Success)
                {
                    if (matchingPattern.Groups.Count == 3)
                    {
                        // Increments the trailing number: "plc7" becomes "plc8", and "42" becomes
                        // "43" because group 1 is empty.
                        instanceName = matchingPattern.Groups[1].Value + (int.Parse(matchingPattern.Groups[2].Value) + 1);
                    }
                    else if (matchingPattern.Groups.Count == 2)
                    {
                        instanceName = (int.Parse(matchingPattern.Groups[2].Value) + 1).ToString();
                    }
                    else
                    {
                        instanceName = instanceName + "2";
                    }
                }
                else
                {
                    // Names without the split pattern get "2" appended, e.g. "plc" becomes "plc2"
                    // and "ab12" becomes "ab122".
                    instanceName = instanceName + "2";
                }
                result = validate_instancename(instanceName, instanceNames, out error);
            }

            return instanceName;
        }

        #endregion
    }
}
