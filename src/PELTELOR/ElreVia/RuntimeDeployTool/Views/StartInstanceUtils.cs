using ELREVIA.VirtualPlcCommunicator;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    /// <summary>
    /// Utils class checking circular dependencies, resolving dependencies for startup order and so on.
    /// </summary>
    public static class StartInstanceUtils
    {
        /// <summary>
        /// Creates a start order for the instances to start based on there dependencies. Instances that are a dependency of another will be started first.
        /// </summary>
        /// <param name="instancesToStart">String list of instances the user selected to start.</param>
        /// <param name="getInstanceConfigFunc">Func for retrieving the config object for each instanceName.</param>
        /// <returns>String List containing instances sorted by there depenedencies</returns>
        public static List<string> GetInstancesStartOrder(string[] instancesToStart, System.Func<string, InstanceConfig> getInstanceConfigFunc)
        {
            List<string> startOrder = new List<string>();

            foreach (string instanceToStart in instancesToStart)
            {
                // Instances already placed as a dependency of an earlier one are not added again.
                if (!startOrder.Contains(instanceToStart))
                {
                    ResolveDependencies(instanceToStart, getInstanceConfigFunc, startOrder);
                    // Added after its dependencies are resolved, so it comes after everything it
                    // depends on.
                    startOrder.Add(instanceToStart);
                }
            }

            return startOrder;
        }

        /// <summary>
        /// Recursive medthod for inserting instances into the start order acccording to there dependencies.
        /// An instance will be inserted into the list before every instance it depends on has been inserted.
        /// If there is a dependency which doesn't exist, it will be inserted into the list too and the user will get a warning later.
        /// </summary>
        /// <param name="instanceName">The name of the instance which dependencies should be resolved.</param>
        /// <param name="getInstanceConfigFunc">Func for retrieving the config object of an instance.</param>
        /// <param name="startOrder">String List storing the order of the instances.</param>
        public static void ResolveDependencies(string instanceName, System.Func<string, InstanceConfig> getInstanceConfigFunc, List<string> startOrder)
        {
            // The config function must return a non-null config here, including for dependencies
            // that do not exist; otherwise this throws.
            string[] dependencies = getInstanceConfigFunc(instanceName).Dependencies;
            foreach (string dependency in dependencies)
            {
                // Empty entries in the dependency list are skipped.
                if (dependency != string.Empty)
                {
                    // Moving a dependency to the front each time it is met puts it ahead of every
                    // instance that needs it, even if it was placed earlier. Example: A depends on
                    // B, B depends on C gives C, B, A.
                    if (startOrder.Contains(dependency))
                    {
                        startOrder.Remove(dependency);
                    }

                    startOrder.Insert(0, dependency);
                    // Has no cycle guard, so circular dependencies recurse without end; run the
                    // circular check first.
                    ResolveDependencies(dependency, getInstanceConfigFunc, startOrder);
                }
            }
        }

        /// <summary>
        /// Iterates over selected instances and checks if instance has circular dependency.
        /// Gets list of dependencies and iterates over them to check if they contain a circular chain.
        /// If circular dependencies are found, show warning message to user.
        /// </summary>
        /// <param name="instancesToStart">String list of instances the user selected.</param>
        /// <param name="getInstanceConfigFunc">Func for retrieving the config object for each instance.</param>
        /// <returns>Boolean of return value of circular dependency, true or false.</returns>
        public static bool CheckForCircularDependencies(string[] instancesToStart, System.Func<string, InstanceConfig> getInstanceConfigFunc)
        {
            // circularList is shared across iterations and cleared after each clean check so the
            // next path starts empty.
            List<string> circularList = new List<string>();
            List<string> verifiedInstances = new List<string>();

            foreach (string instance in instancesToStart)
            {
                InstanceConfig instanceConfig = getInstanceConfigFunc(instance);
                // Instances without a config are not checked.
                if (instanceConfig != null)
                {
                    if (HasCircularDependency(instance, instanceConfig, circularList, verifiedInstances, getInstanceConfigFunc))
                    {
                        // On a cycle circularList holds the loop, e.g. "A->B->A", for the message;
                        // only the first cycle found is reported.
                        string message = string.Format(Resources.Error_CircularDependencyMessage, string.Join("->", circularList));
                        GeneralUtils.ShowWarningMessage(Resources.Error_CircularDependencyTitle, message);
                        return true;
                    }
                    else
                    {
                        circularList.Clear();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the for the current instance in the first parameter a circular dependency is present.
        /// Creates a list of instances currently visited, if a instance is visited twice circular dependecy detected.
        /// Skip an instance if it has no dependency or it is already verified.
        /// </summary>
        /// <param name="currentInstance">String for storing the current visited instance name.</param>
        /// <param name="currentConfig">Instance config of the current visited instance.</param>
        /// <param name="currentVisited">List containing the instances visited in the current check process.</param>
        /// <param name="verifiedInstances">List containing the instances that were already checked and confirmed to have no circular dependency.</param>
        /// <param name="getInstanceConfigFunc">Func for retrieving the instance config for an instance.</param>
        /// <returns>Return value if there is a circular dependency.</returns>
        public static bool HasCircularDependency(string currentInstance, InstanceConfig currentConfig, List<string> currentVisited, List<string> verifiedInstances, System.Func<string, InstanceConfig> getInstanceConfigFunc)
        {
            // Meeting an instance already on the current path closes a cycle.
            if (currentVisited.Contains(currentInstance))
            {
                int circularStartIndex = currentVisited.IndexOf(currentInstance);
                // Trims the path to start at the repeated instance and closes it, so [X, A, B]
                // plus A becomes [A, B, A].
                currentVisited.RemoveRange(0, circularStartIndex);
                currentVisited.Add(currentInstance);
                return true;
            }

            currentVisited.Add(currentInstance);

            string[] dependencies = currentConfig.Dependencies;
            foreach (string dependency in dependencies)
            {
                // Verified instances are skipped, so each instance's subtree is walked at most
                // once across all checks.
                if (dependency == string.Empty || verifiedInstances.Contains(dependency))
                {
                    continue;
                }

                // Configs of dependencies are fetched without a null check and must exist for this
                // call.
                if (HasCircularDependency(dependency, getInstanceConfigFunc(dependency), currentVisited, verifiedInstances, getInstanceConfigFunc))
                {
                    return true;
                }
            }
            // Leaving the path on success keeps currentVisited equal to the chain being explored.
            currentVisited.Remove(currentInstance);
            verifiedInstances.Add(currentInstance);

            return false;
        }
    }
}
