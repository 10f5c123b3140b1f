/*
 * Checks a proposed instance name in three steps: it must not be empty, it must match a character
 * pattern, and it must not already be used. The first failure is reported as a resource error text
 * through the out parameter.
 */
using System.Collections.Generic;
using System.Security.Policy;
using System.Text.RegularExpressions;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    public class AddNewInstanceFormUtil
    {
        /// <summary>
        /// Requires at least two characters: a letter or digit first, then letters, digits,
        /// underscore, dot or hyphen. So "a" fails, while "a1" and "my-plc.1" pass.
        /// </summary>
        readonly string namePattern = @"^[a-zA-Z0-9][a-zA-Z0-9_.-]+$";

        public bool validate_instancename(string instanceName, List<string> instanceNames, out string error)
        {
            if (instanceName == "" || instanceName == string.Empty)
            {
                error = PELTELOR.ElreVia.RuntimeDeployTool.Views.Resources.Error_InvalidInstancename;
                return false;
            }

            Match nameMatch;
            nameMatch = Regex.Match(instanceName, namePattern);
            if (!nameMatch.Success)
            {
                error = PELTELOR.ElreVia.RuntimeDeployTool.Views.Resources.Error_InvalidInstancename2;
                return false;
            }

            if (instanceNames.Count != 0) {
                foreach (string name in instanceNames)
                {
                    // The comparison is ordinal and case-sensitive, so "Plc1" is accepted when
                    // "plc1" already exists.
                    if(instanceName == name)
                    {
                        error = PELTELOR.ElreVia.RuntimeDeployTool.Views.Resources.Error_InvalidInstancename3;
                        return false;
                    }
                }
            }

            error = null;
            return true;
        }
    }
}
