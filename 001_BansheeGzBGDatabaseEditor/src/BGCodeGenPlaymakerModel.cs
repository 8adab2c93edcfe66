/*
 * Serializable code-generation settings with a source file and an action category. It also has one
 * on/off flag for each generated operation and four optional text values for each of those same
 * operations.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    [Serializable]
    public class BGCodeGenPlaymakerModel : BGCodeGenModel
    {
        public string SourceFile;
        public string ActionCategory = "BansheeGz";

        /// <summary>
        /// There are nine flags, one per operation: get and set by id, by index and by name, plus
        /// count, create and delete. All default to true, so a fresh model asks for every
        /// operation.
        /// </summary>
        public bool GenerateGetById = true;
        public bool GenerateSetById = true;
        public bool GenerateGetByIndex = true;
        public bool GenerateSetByIndex = true;
        public bool GenerateGetByName = true;
        public bool GenerateSetByName = true;
        public bool GenerateCount = true;
        public bool GenerateCreate = true;
        public bool GenerateDelete = true;
        
        /// <summary>
        /// There are thirty-six strings, four for each of the nine operations named by the flags
        /// above. Each operation gets start and end values for OnEnter and for Reset, and every one
        /// stays null until assigned.
        /// </summary>
        public string CCGetByIdOnEnterStart;
        public string CCGetByIdOnEnterEnd;
        public string CCGetByIdResetStart;
        public string CCGetByIdResetEnd;
        public string CCSetByIdOnEnterStart;
        public string CCSetByIdOnEnterEnd;
        public string CCSetByIdResetStart;
        public string CCSetByIdResetEnd;
        public string CCGetByIndexOnEnterStart;
        public string CCGetByIndexOnEnterEnd;
        public string CCGetByIndexResetStart;
        public string CCGetByIndexResetEnd;
        public string CCSetByIndexOnEnterStart;
        public string CCSetByIndexOnEnterEnd;
        public string CCSetByIndexResetStart;
        public string CCSetByIndexResetEnd;
        public string CCGetByNameOnEnterStart;
        public string CCGetByNameOnEnterEnd;
        public string CCGetByNameResetStart;
        public string CCGetByNameResetEnd;
        public string CCSetByNameOnEnterStart;
        public string CCSetByNameOnEnterEnd;
        public string CCSetByNameResetStart;
        public string CCSetByNameResetEnd;
        public string CCCountOnEnterStart;
        public string CCCountOnEnterEnd;
        public string CCCountResetStart;
        public string CCCountResetEnd;
        public string CCCreateOnEnterStart;
        public string CCCreateOnEnterEnd;
        public string CCCreateResetStart;
        public string CCCreateResetEnd;
        public string CCDeleteOnEnterStart;
        public string CCDeleteOnEnterEnd;
        public string CCDeleteResetStart;
        public string CCDeleteResetEnd;
    }
}
