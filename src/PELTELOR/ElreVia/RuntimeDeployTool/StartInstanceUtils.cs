namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using ELREVIA.VirtualPlcCommunicator;

    /// <summary>
    /// This class provides static utility methods for the instance start order
    /// </summary>
    public static class StartInstanceUtils
    {
        /// <summary>
        /// Gets the order in which the instance needs te be started.
        /// </summary>
        /// <param name="instancesToStart"> The instances to start.</param> 
        /// <param name="getInstanceConfigFunc">Function that returns the instance config for the given instance name.</param> 
        /// <param name="success"> Indicates whether the instance order could be retrieved successfully.</param>
        /// <param name="errInstance"> Name of instance for which dependencies could not be resolved</param>
        /// <returns>The start order.</returns>
        public static List<string> GetInstancesStartOrder(List<string> instancesToStart, System.Func<string, InstanceConfig> getInstanceConfigFunc, out bool success, out string errInstance)
        {
            // Dependencies are inserted at the front and requested instances are appended. For
            // example, if A needs B and B needs C, the result is [C, B, A].
            List<string> startOrder = new List<string>();
            errInstance = "";

            success = true;

            foreach (string instance in instancesToStart)
            {
                // An instance already placed as a dependency of an earlier one keeps its position.
                if (!startOrder.Contains(instance))
                {
                    string resolveError;
                    bool resolved = ResolveDependencies(instance, getInstanceConfigFunc, startOrder, out resolveError);

                    if (!resolved)
                    {
                        success = false;
                        // Names of unresolved instances are concatenated without a separator.
                        errInstance += resolveError;
                    }
                    // The instance is added even when resolving failed, so every requested
                    // instance appears in the order.
                    startOrder.Add(instance);
                }
            }

            return startOrder;
        }

        /// <summary>
        /// Recursively resolve the dependencies.
        /// </summary>
        /// <param name="instanceName">The instance name.</param>
        /// <param name="getInstanceConfigFunc">Function that returns the instance config for the given instance name.</param>
        /// <param name="startOrder">The start order.</param>
        /// <param name="errInstance"> Name of instance for which dependencies could not be resolved</param>
        /// <returns>Indicates whether the dependencies could be resolved.</returns>
        public static bool ResolveDependencies(string instanceName, System.Func<string, InstanceConfig> getInstanceConfigFunc, List<string> startOrder, out string errInstance)
        {

            InstanceConfig instanceCfg = getInstanceConfigFunc(instanceName);
            errInstance = "";

            // An instance without a config cannot be resolved, and its own name is reported.
            if (instanceCfg == null)
            {
                errInstance = instanceName;
                return false;
            }
            bool success = true;

            foreach (string dependency in instanceCfg.Dependencies)
            {
                // Empty entries in the dependency list are skipped.
                bool containsNull = dependency == string.Empty;
                if (!containsNull)
                {
                    bool containsDependecy = startOrder.Contains(dependency);
                    if (containsDependecy)
                    {
                        // A dependency already in the list is moved to the front, so it starts
                        // before the instance that needs it.
                        startOrder.Remove(dependency);
                    }
                    startOrder.Insert(0, dependency);

                    // Once a dependency fails, the rest are still moved to the front but not
                    // resolved further, and errInstance keeps the failing name. This recursion
                    // keeps no visited set, so cycles must be ruled out beforehand.
                    success = success && ResolveDependencies(dependency, getInstanceConfigFunc, startOrder, out errInstance);
                }
            }

            return success;
        }

        /// <summary>
        /// Checks for circular dependencies between instances which means an infinite start loop for each start.
        /// </summary>
        /// <param name="instancesToStart">Instances that are configured to start.</param>
        /// <param name="getInstanceConfigFunc">Function that returns the instance config for the given instance name.</param>
        /// <returns>Indicates whether there are circular dependencies.</returns>
        public static bool CheckForCircularDependencies(
            List<string> instancesToStart,
            System.Func<string, InstanceConfig> getInstanceConfigFunc)
        {
            // currentVisited is the current search path. verifiedInstances persists across roots,
            // so shared dependency trees are walked only once.
            var currentVisited = new List<string>();
            var verifiedInstances = new List<string>();

            foreach (string instance in instancesToStart)
            {
                InstanceConfig instanceCfg = getInstanceConfigFunc(instance);
                if (instanceCfg == null)
                {
                    // Requested instances without a config are skipped silently here.
                    continue;
                }

                if (HasCircularDependency(instance, instanceCfg, currentVisited, verifiedInstances, getInstanceConfigFunc))
                {
                    // The path is shown as a chain, e.g. "A->B->A".
                    string message = string.Format(Resources.Error_CircularDependencyMessage, string.Join("->", currentVisited));
                    GeneralUtils.ShowWarningMessage(
                        Resources.Error_CircularDependencyTitle, message, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return true;
                }

                // Resets the path before the next root.
                currentVisited.Clear();
            }
            return false;
        }

        /// <summary>
        /// Check instance dependencies for circular dependencies by depth-first search.
        /// </summary>
        /// <param name="currentInstance">The current instance.</param>
        /// <param name="currentConfig">The instance config of the current instance.</param>
        /// <param name="currentVisited">List of visited instances (stack).</param>
        /// <param name="verifiedInstances">List of verified instances (visited instance without circular dependencies).</param>
        /// <param name="getInstanceConfigFunc">Function that returns the instance config for the given instance name.</param>
        /// <returns>Indicates whether there are circular dependencies.</returns>
        public static bool HasCircularDependency(
            string currentInstance,
            InstanceConfig currentConfig,
            List<string> currentVisited,
            List<string> verifiedInstances,
            System.Func<string, InstanceConfig> getInstanceConfigFunc)
        {
            // Circular Dependency if already visited
            if (currentVisited.Contains(currentInstance))
            {
                int visitedInstanceIndex = currentVisited.IndexOf(currentInstance);
                // Trims the path to the start of the cycle: path [X, A, B] revisiting A becomes
                // [A, B, A].
                currentVisited.RemoveRange(0, visitedInstanceIndex);

                // Add instance for display
                currentVisited.Add(currentInstance);
                return true;
            }

            currentVisited.Add(currentInstance);

            foreach (string dependency in currentConfig.Dependencies)
            {
                bool containsNull = dependency == string.Empty;
                if (containsNull)
                {
                    continue;
                }

                // A verified instance was fully searched before without finding a cycle.
                if (verifiedInstances.Contains(dependency))
                {
                    // Further queries not necessary if verified => Instance has no circular dependencies
                    continue;
                }

                InstanceConfig dependencyCfg = getInstanceConfigFunc(dependency);
                if (dependencyCfg == null)
                {
                    // A missing dependency config produces a warning and is not treated as a
                    // cycle.
                    UpdateMessage.ShowMessage("Unable to check dependency " + dependency + ".", PELTELOR.ElreVia.Core.Messages.Severity.Warning);
                    continue;
                }

                if (HasCircularDependency(dependency, dependencyCfg, currentVisited, verifiedInstances, getInstanceConfigFunc))
                {
                    return true;
                }
            }
            // An instance is popped from the path and marked verified only after all its
            // dependencies passed.
            currentVisited.Remove(currentInstance);
            verifiedInstances.Add(currentInstance);

            return false;
        }
    }
}
