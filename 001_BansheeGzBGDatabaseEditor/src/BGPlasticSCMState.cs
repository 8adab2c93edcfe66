/*
 * Refreshes Plastic SCM details for three database locations, shared through one instance. Update
 * guards against overlapping runs under a lock and clears the log, the error and each location. It
 * does the Unity-bound work for the local location on the calling thread, then starts a background
 * thread. That thread checks the cm tool and the project, requires local database files and
 * updates the locations in array order. It ends in Finish, which records any exception and clears
 * the running and outdated flags.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPlasticSCMState
    {
        /// <summary>
        /// Singleton
        /// </summary>
        public static BGPlasticSCMState I = new BGPlasticSCMState();

        /// <summary>
        /// Lock to sync with worker thread
        /// </summary>
        private readonly object monitor = new object();


        /// <summary>
        /// The update operation is running
        /// </summary>
        private bool running;

        /// <summary>
        /// Error text - in case something went wrong
        /// </summary>
        private string error;

        /// <summary>
        /// shows if data is outdated. UI sets it to false when it actually reloads
        /// </summary>
        private bool outdated = false;

        private readonly BGPlasticSCMStateDb0 db0State;
        private readonly BGPlasticSCMStateDb1 db1State;
        private readonly BGPlasticSCMStateDb2 db2State;
        private readonly BGPlasticSCMStateDbA[] states;


        private readonly BGPlasticSCMStateLog log;

        private Exception exception;

        public bool Running
        {
            get
            {
                lock (monitor)
                {
                    return running;
                }
            }
        }

        public Exception Exception
        {
            get { return exception; }
            set { exception = value; }
        }

        public string Error => error;

        public BGPlasticSCMStateDb0 DB0State => db0State;

        public BGPlasticSCMStateDb1 DB1State => db1State;

        public BGPlasticSCMStateDb2 DB2State => db2State;

        public BGPlasticSCMStateLog Log => log;

        private BGPlasticSCMCliHelper cli;

        public BGPlasticSCMCliHelper Cli => cli;

        public bool Outdated
        {
            get { return outdated; }
            set { outdated = value; }
        }

        private BGPlasticSCMState()
        {
            db0State = new BGPlasticSCMStateDb0(this);
            db1State = new BGPlasticSCMStateDb1(this);
            db2State = new BGPlasticSCMStateDb2(this);

            // Order matters here. Db0 reads the local file path from Db1, and the same-branch step
            // of Db2 reads Db0's branch, repo and server.
            states = new BGPlasticSCMStateDbA[] {db0State, db1State, db2State};
            log = new BGPlasticSCMStateLog();
        }

        /// <summary>
        /// Returns at once when a refresh is already running, so a repeated call starts no second
        /// thread. The flag is set inside the lock, so the check and the claim happen together.
        /// </summary>
        public void Update(bool debug)
        {
            lock (monitor)
            {
                if (running)
                {
                    return;
                }

                running = true;
            }

            log.Clear();
            // A new CLI helper is built for each run, carrying the project root, the cleared log
            // and the debug flag. The locations reach it through Cli.
            cli = new BGPlasticSCMCliHelper(BGPlasticSCMStateDbA.ProjectRoot, log, debug);


            error = null;
            exception = null;
            foreach (BGPlasticSCMStateDbA stateDbA in states)
            {
                //cli is set
                stateDbA.Reset();
            }

            // Runs before the thread starts because it calls Unity editor APIs. The Folder and
            // Files it sets are what the thread checks first.
            db1State.UpdateOnMainThread();
            Thread thread = new Thread(UpdateThreaded) {IsBackground = true};
            thread.Start();
        }

        private void Finish(Exception exception = null)
        {
            lock (monitor)
            {
                this.exception = exception;
                // A null exception means success. An exception with no message still yields a
                // non-null error text.
                error = exception == null ? null : exception.Message ?? "Unknown exception";
                log.AddLog(error == null ? "Finished ok!" : "Finished with error :" + error);
                running = false;
                outdated = false;
            }
        }

        private void UpdateThreaded()
        {
            try
            {
                CheckVersion();

                CheckProject();

                // Stops the run before Db0 builds a path from Db1's Folder, so no server query
                // runs without local files.
                BGPlasticSCMException.Throw(db1State.Folder == null || db1State.Files == null || db1State.Files.Count == 0,
                    "Local DB path can not be found");


                foreach (BGPlasticSCMStateDbA stateDbA in states)
                {
                    //cli is set
                    stateDbA.Update();
                }

                Finish();
            }
            catch (Exception e)
            {
                // Any failure, including the check exceptions, ends the run here. The running flag
                // is cleared, so a later Update can start again.
                Finish(e);
            }
        }

        private void CheckProject()
        {
            Dictionary<string, string> dictionary = Cli.ExecuteWithDictionaryResult("cm fileinfo . --fields=" + BGPlasticSCMConstants.ServerPath);
            BGPlasticSCMException.Throw(!dictionary.ContainsKey(BGPlasticSCMConstants.ServerPath), "It looks like Plastic SCM is not enabled for your project");
        }

        private void CheckVersion()
        {
            string result = Cli.ExecuteWithStringResult("cm version");
            BGPlasticSCMException.Throw(result == null || result.Length < 7, "It looks like cm command can not be found: " + result);

            string[] strings = result.Split('.');
            BGPlasticSCMException.Throw(strings.Length != 4, "It looks like cm command can not be found: " + result);

            foreach (string s in strings)
            {
                int temp; 
                BGPlasticSCMException.Throw(!int.TryParse(s, out temp), "It looks like cm command can not be found: " + result);
            }
        }
    }
}
