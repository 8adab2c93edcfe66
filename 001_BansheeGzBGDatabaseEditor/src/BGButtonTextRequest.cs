/*
 * Hands out one shared request object: Get overwrites its Entity and Field and returns it, and
 * Dispose clears both. Only one request can therefore be in use at a time.
 */
using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGButtonTextRequest : IDisposable
    {
        private static readonly BGButtonTextRequest I = new BGButtonTextRequest();

        public BGEntity Entity;
        public BGField Field;

        private BGButtonTextRequest()
        {
        }

        public static BGButtonTextRequest Get(BGEntity entity, BGField field)
        {
            I.Entity = entity;
            I.Field = field;
            return I;
        }

        public void Dispose()
        {
            Entity = null;
            Field = null;
        }
    }
}
