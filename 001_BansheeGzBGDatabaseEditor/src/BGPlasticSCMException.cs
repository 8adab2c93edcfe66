/*
 * Wraps user-facing Plastic SCM errors and runs editor actions under a guard. Throw raises the
 * exception only when its condition is true. CatchException turns any failure into an error dialog
 * and returns true, so a caller can abort with `if (CatchException(...)) return;`.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor {
    public class BGPlasticSCMException : Exception {
        public BGPlasticSCMException() {        
        }

        public BGPlasticSCMException(string message) : base(message) {
        }

        public static void Throw(bool condition, string message) {
            if(!condition) return;
            throw new BGPlasticSCMException(message);
        }

        /// <summary>
        /// Returns false when the action finishes and true when it failed. Unexpected exceptions
        /// also go to the Unity console with a stack trace, while BGPlasticSCMException only shows
        /// its message.
        /// </summary>
        public static bool CatchException(Action action) {
            try {
                action();
                return false;
            } catch (ExitGUIException) {
                throw;
            } catch (BGPlasticSCMException e) {
                EditorUtility.DisplayDialog("Error", e.Message, "ok");
            } catch (Exception e) {
                EditorUtility.DisplayDialog("Error", e.Message, "ok");
                Debug.LogException(e);
            }
            return true;
        }
    }
}
