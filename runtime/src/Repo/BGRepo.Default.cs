using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// The default database (BGRepo.I) and its loading.
    /// </summary>
    public partial class BGRepo
    {
        /// <summary>
        /// Error text when no loader found the database
        /// </summary>
        public const string ErrorNotFound = "Can not load database from all possible locations. More info: http://www.bansheegz.com/BGDatabase/Setup/";

        private static BGRepo defaultRepo;
        private static bool isLoading;
        private static bool isFallbackRepo;

        /// <summary>
        /// Default database. Loaded on first access; if loading fails, an empty fallback database is
        /// returned (IsFallbackRepo) and the error is in DefaultRepoErrorOnLoad.
        /// </summary>
        public static BGRepo I
        {
            get
            {
                if (!DefaultRepoLoaded) Load();
                return defaultRepo;
            }
        }

        /// <summary>
        /// Is the default database loaded without errors? Asking does not load it.
        /// </summary>
        public static bool Ok => DefaultRepoLoaded && DefaultRepoErrorOnLoad == null;

        /// <summary>
        /// Has a load of the default database been attempted since the last reset?
        /// </summary>
        public static bool DefaultRepoLoaded { get; set; }

        /// <summary>
        /// The error of the last load of the default database (null: no error)
        /// </summary>
        public static string DefaultRepoErrorOnLoad { get; set; } = "Not loaded";

        /// <summary>
        /// Is the default database being loaded right now?
        /// </summary>
        public static bool IsLoading => isLoading;

        /// <summary>
        /// Is the default database an empty stand-in because loading failed?
        /// </summary>
        public static bool IsFallbackRepo => isFallbackRepo;

        /// <summary>
        /// Instance id of the asset the default database was loaded from (0 if unknown)
        /// </summary>
        public static int DefaultRepoAssetId { get; set; }

        /// <summary>
        /// Path of the asset the default database was loaded from (null if unknown)
        /// </summary>
        public static string DefaultRepoAssetPath { get; set; }

        /// <summary>
        /// The loader that loaded the default database
        /// </summary>
        public static BGLoaderForRepo DefaultRepoLoader { get; private set; }

        /// <summary>
        /// Database files given by the editor (custom location); when set, the default database is loaded from it
        /// </summary>
        public static BGRepoCustomLoaderModel DefaultRepoCustomLoaderModel { get; private set; }

        /// <summary>
        /// If true, the next load of the default database drops all event listeners of the old database
        /// </summary>
        public static bool DefaultRepoResetEventsOnLoad { get; set; }

        /// <summary>
        /// Events of the default database (they survive reloads unless DefaultRepoResetEventsOnLoad is set)
        /// </summary>
        public static BGRepoEvents DefaultEvents
        {
            get
            {
                if (defaultRepo == null) defaultRepo = new BGRepo();
                return defaultRepo.events;
            }
        }

        /// <summary>
        /// Fired after the default database was loaded (argument: success)
        /// </summary>
        public static event Action<bool> OnLoad;

        /// <summary>
        /// Is this the default database?
        /// </summary>
        public static bool DefaultRepo(BGRepo repo) => repo != null && ReferenceEquals(repo, defaultRepo);

        /// <summary>
        /// Sets (or clears with null) the database files of a custom location
        /// </summary>
        public static void SetDefaultRepoContentModel(BGRepoCustomLoaderModel model)
        {
            DefaultRepoCustomLoaderModel = model;
        }

        /// <summary>
        /// The loaders tried in order to find the default database
        /// </summary>
        public static List<BGLoaderForRepo> DefaultLoaders()
        {
            var result = new List<BGLoaderForRepo>();
            if (DefaultRepoCustomLoaderModel != null) result.Add(new BGLoaderForRepoCustom(DefaultRepoCustomLoaderModel));
            result.Add(new BGLoaderForRepoResources());
            result.Add(new BGLoaderForRepoStreamingAssets());
            return result;
        }

        /// <summary>
        /// (Re)loads the default database
        /// </summary>
        public static void Load() => Load(null);

        /// <summary>
        /// (Re)loads the default database with the given context
        /// </summary>
        public static void Load(BGRepoLoadingContext context)
        {
            if (isLoading) return;
            isLoading = true;
            var success = false;
            try
            {
                if (defaultRepo == null) defaultRepo = new BGRepo();
                if (DefaultRepoResetEventsOnLoad)
                {
                    defaultRepo = new BGRepo();
                    DefaultRepoResetEventsOnLoad = false;
                }

                DefaultRepoLoaded = true;
                DefaultRepoLoader = null;
                isFallbackRepo = false;
                byte[] content = null;
                string error = ErrorNotFound;
                foreach (var loader in DefaultLoaders())
                {
                    try
                    {
                        content = loader.Load(new BGLoaderForRepo.LoadRequest(null, BGLoaderForRepoResources.Pathes));
                    }
                    catch (Exception e)
                    {
                        error = e.Message;
                        content = null;
                    }

                    if (content == null) continue;
                    DefaultRepoLoader = loader;
                    break;
                }

                if (content == null)
                {
                    defaultRepo.events.WithEventsDisabled(defaultRepo.Clear);
                    isFallbackRepo = true;
                    DefaultRepoErrorOnLoad = error;
                }
                else
                {
                    try
                    {
                        var repo = defaultRepo;
                        repo.RepoLoader = DefaultRepoLoader;
                        repo.events.WithEventsDisabled(() =>
                        {
                            repo.Clear();
                            new BGRepoBinary().Read(repo, content);
                        });
                        DefaultRepoErrorOnLoad = null;
                        success = true;
                    }
                    catch (Exception e)
                    {
                        defaultRepo.events.WithEventsDisabled(defaultRepo.Clear);
                        isFallbackRepo = true;
                        DefaultRepoErrorOnLoad = e.Message;
                    }
                }
            }
            finally
            {
                isLoading = false;
            }

            context?.OnBeforeFiringOnLoad?.Invoke();
            defaultRepo.events.FireLoad();
            OnLoad?.Invoke(success);
            defaultRepo.events.FireAnyChange();
        }
    }

    /// <summary>
    /// Settings of one load of the default database
    /// </summary>
    public class BGRepoLoadingContext
    {
        /// <summary>
        /// Runs after the content is loaded and before OnLoad is fired
        /// </summary>
        public Action OnBeforeFiringOnLoad;
    }
}
