using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BansheeGz.BGDatabase.Editor {

    /// <summary>
    /// Run cm commands and parse result if possible 
    /// </summary>
    public class BGPlasticSCMCliHelper {
        
        //separator, used only in commands which output several tokens
        public static string SeparatorSymbol = ":!/!:";

        //working folder where cm commands are executed
        private readonly string workingFolder;
        
        private readonly BGPlasticSCMStateLog log;

        //log records. No need to change them
        public BGPlasticSCMStateLog Log => log;

        /// <summary>
        /// A null log is replaced with a fresh one, so every command below can write to it without
        /// checks. Debug routes the console output to the Unity console; otherwise null is passed.
        /// </summary>
        public BGPlasticSCMCliHelper(string workingFolder, BGPlasticSCMStateLog log, bool debug = false) {
            this.workingFolder = workingFolder;
            this.log = log ?? new BGPlasticSCMStateLog();
            CmdRunner.InitConsole(debug ? new DebugAdapter() : null);
        }

        /// <summary>
        /// Run cm command and log it. The result will be written to the log and returned as a string 
        /// </summary>
        public string ExecuteWithStringResult(string command) {
            //log
            log.AddLog($"<b>{command}</b>");

            //Actually run the command
            var response = CmdRunner.ExecuteCommandWithStringResult(command, workingFolder);
            // An empty or null response is returned as it is and nothing is logged for it.
            if (!string.IsNullOrEmpty(response)) {

                //kill last \n 
                if (response.EndsWith("\n")) response = response.Substring(0, response.Length - 1);

                //log response
                log.AddLog(response + Environment.NewLine);
            }

            return response;
        }

        /// <summary>
        /// Run the command and expect result with separator (constant SeparatorSymbol), it's a little hacking trick to escape psn symbols that might be in string output 
        /// </summary>
        public List<string> ExecuteWithTokensResult(string command, int minTokens = 0) {
            // A null response would throw on Split; the commands used here are expected to print
            // something.
            var response = ExecuteWithStringResult(command);

            var splitStringBySeparator = new List<string>();

            // Splitting is ordinal and keeps empty tokens, so "a:!/!::!/!:b" gives three tokens,
            // the middle one empty.
            string[] split = response.Split(new[] { SeparatorSymbol }, StringSplitOptions.None);
            // Only a positive minTokens is checked. With 0, a response that has no separator still
            // yields a single token.
            BGEditorUtility.Throw(minTokens > 0 && split.Length < minTokens, $"Invalid [{command}] command result {response}");

            foreach (string splitted in split)
                splitStringBySeparator.Add(splitted);

            return splitStringBySeparator;
        }

        /// <summary>
        /// Run the command and expect result as line-separated values
        /// </summary>
        /// <param name="command"></param>
        public List<string> ExecuteWithListResult(string command) {
            var lines = new List<string>();
            Execute(command, line => lines.Add(line));
            return lines;
        }

        /// <summary>
        /// Run the command and expect result as line-separated pairs key: value
        /// </summary>
        /// <param name="command"></param>
        public Dictionary<string, string> ExecuteWithDictionaryResult(string command) {
            var dict = new Dictionary<string, string>();
            Execute(command, line => {
                int index = line.IndexOf(": ", StringComparison.Ordinal);
                // A key must be at least one character long and a value must follow the ": ". So
                // "key: " and ": x" are skipped. A repeated key keeps its last value.
                if (index < 1 || index == line.Length - 2) return;

                string key = line.Substring(0, index);
                string value = line.Substring(index + 2, line.Length - index - 2);
                dict[key] = value;
            });
            return dict;
        }

        //run and parse string result to lines
        private void Execute(string command, Action<string> action) {
            var response = ExecuteWithStringResult(command);
            if (string.IsNullOrEmpty(response)) return;

            var sr = new StringReader(response);

            // StringReader accepts \n and \r\n line endings, and it returns null after the last
            // line, which ends the loop.
            while (sr.ReadLine() is { } line) {
                action(line);
            }
        }

        /// <summary>
        /// Class that glues writing to console with writing to Unity console, used for debug
        /// </summary>
        private class DebugAdapter : IConsoleWriter {
            public void WriteLine(string s) => Debug.Log(s);
        }
    }
}
