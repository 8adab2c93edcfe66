/*
 * Broadcasts editor import and export job events to every callback object found for three callback
 * interfaces. Each interface's implementations are discovered and instantiated the first time its
 * event is raised, then cached in a static list that later calls reuse. The contexts carry the
 * operation, platform, job name and merge settings. A callback can set OverriddenSettings on a
 * status context, and BGEditorJobCompletedContext copies that override, so ActualSettings stays
 * the same when the completed event is raised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGEditorJobStatusManager
    {
        /// <summary>
        /// Null until the matching property first runs; after that the same instances serve every
        /// event.
        /// </summary>
        private static List<BGEditorJobStatusCallbackI> finishedCallbacks;
        private static List<BGEditorJobStartedCallbackI> startCallbacks;
        private static List<BGEditorJobCompletedCallbackI> completedCallbacks;


        private static List<BGEditorJobStatusCallbackI> FinishedCallbacks => finishedCallbacks ?? (finishedCallbacks = GatherCallbacks<BGEditorJobStatusCallbackI>());
        private static List<BGEditorJobStartedCallbackI> StartCallbacks => startCallbacks ?? (startCallbacks = GatherCallbacks<BGEditorJobStartedCallbackI>());
        private static List<BGEditorJobCompletedCallbackI> CompletedCallbacks => completedCallbacks ?? (completedCallbacks = GatherCallbacks<BGEditorJobCompletedCallbackI>());

        /// <summary>
        /// Builds one instance of each type that BGUtil.GetAllImplementations returns for T, using
        /// its public parameterless constructor. A type whose construction throws is logged and
        /// skipped so the other callbacks still load, and a result that is not a T is dropped.
        /// Returns an empty list, never null, when nothing is found.
        /// </summary>
        private static List<T> GatherCallbacks<T>() where T : class
        {
            var list = new List<T>();
            var implementations = BGUtil.GetAllImplementations(typeof(T));
            if (implementations != null && implementations.Count > 0)
            {
                foreach (var type in implementations)
                {
                    T obj;
                    try
                    {
                        obj = Activator.CreateInstance(type) as T;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        continue;
                    }

                    if (obj != null)
                    {
                        list.Add(obj);
                    }
                }
            }

            return list;
        }


        public static void OnFinished(BGEditorJobStatusContext context)
        {
            var finishedCallbacks1 = FinishedCallbacks;
            if (finishedCallbacks1 == null || finishedCallbacks1.Count == 0) return;

            // Callbacks run in discovery order; an exception thrown by one is not caught here and
            // stops the ones after it.
            foreach (BGEditorJobStatusCallbackI statusCallbackI in finishedCallbacks1)
            {
                statusCallbackI.OnFinished(context);
            }
        }

        public static void OnStarted(BGEditorJobStatusContext context)
        {
            var startCallbacks1 = StartCallbacks;
            if (startCallbacks1 == null || startCallbacks1.Count == 0) return;

            foreach (var statusCallbackI in startCallbacks1)
            {
                statusCallbackI.OnStarted(context);
            }
        }

        public static void OnCompleted(BGEditorJobCompletedContext context)
        {
            var completedCallbacks1 = CompletedCallbacks;
            if (completedCallbacks1 == null || completedCallbacks1.Count == 0) return;


            foreach (var statusCallbackI in completedCallbacks1)
            {
                statusCallbackI.OnCompleted(context);
            }
        }
    }


    /// <summary>
    /// Describes what a job is doing and which merge settings it uses. Only OverriddenSettings is
    /// writable, so a callback can swap settings for a run while OriginalSettings keeps the
    /// configured ones.
    /// </summary>
    public class BGEditorJobStatusContext
    {
        public readonly OperationTypeEnum Operation;
        public readonly PlatformTypeEnum Platform;
        public readonly string JobName;
        public readonly BGMergeSettingsEntity OriginalSettings;
        public BGMergeSettingsEntity OverriddenSettings;
        /// <summary>
        /// Falls back to OriginalSettings whenever no override is set, e.g. a null override yields
        /// the original entity.
        /// </summary>
        public BGMergeSettingsEntity ActualSettings => OverriddenSettings ?? OriginalSettings;


        public BGEditorJobStatusContext(OperationTypeEnum operation, PlatformTypeEnum platform, string jobName, BGMergeSettingsEntity originalSettings)
        {
            Operation = operation;
            Platform = platform;
            JobName = jobName;
            OriginalSettings = originalSettings;
        }
        
        public enum OperationTypeEnum
        {
            Import,
            Export

        }
        public enum PlatformTypeEnum
        {
            Excel,
            GoogleSheets,
            Json
        }
    }

    public class BGEditorJobCompletedContext : BGEditorJobStatusContext
    {
        public readonly string Error;


        /// <summary>
        /// Copies the four readonly values through the base constructor and then the override, so
        /// ActualSettings matches what the status context reported.
        /// </summary>
        public BGEditorJobCompletedContext(BGEditorJobStatusContext statusContext, string error) : base(statusContext.Operation, statusContext.Platform, statusContext.JobName, statusContext.OriginalSettings)
        {
            Error = error;
            OverriddenSettings = statusContext.OverriddenSettings;
        }
    }
}
