/*
 * Editors for nullable fields of several value types. Each override receives a plain, non-null
 * value and delegates drawing to the static Show of the matching single-value manager, returning
 * the possibly edited value. Everything else is inherited from BGFieldManagerNullableA, so adding
 * another nullable type only needs a subclass with the right Edit delegation.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    //nullable bool
    public class BGFieldManagerBoolNullable : BGFieldManagerNullableA<bool>
    {
        /// <summary>
        /// Edit returns whatever the bool manager's Show returns, so the displayed control decides
        /// the new value.
        /// </summary>
        protected override bool Edit(bool value, BGFieldViewContext fieldContext) {
            return BGFieldManagerBool.Show(value, fieldContext);
        }
    }
    //nullable byte
    public class BGFieldManagerByteNullable : BGFieldManagerNullableA<byte>
    {
        protected override byte Edit(byte value, BGFieldViewContext fieldContext) {
            return BGFieldManagerByte.Show(value, fieldContext);
        }
    }
    //nullable double
    public class BGFieldManagerDoubleNullable : BGFieldManagerNullableA<double>
    {
        protected override double Edit(double value, BGFieldViewContext fieldContext) {
            return BGFieldManagerDouble.Show(value, fieldContext);
        }
    }
    //nullable float
    public class BGFieldManagerFloatNullable : BGFieldManagerNullableA<float>
    {
        protected override float Edit(float value, BGFieldViewContext fieldContext) {
            return BGFieldManagerFloat.Show(value, fieldContext);
        }
    }
    //nullable guid
    public class BGFieldManagerGuidNullable : BGFieldManagerNullableA<Guid>
    {
        /// <summary>
        /// Guid editing reuses BGFieldManagerGuid.Show, the same drawing used for the plain Guid
        /// field editor.
        /// </summary>
        protected override Guid Edit(Guid value, BGFieldViewContext fieldContext) {
            return BGFieldManagerGuid.Show(value, fieldContext);
        }
    }
    //nullable int
    public class BGFieldManagerIntNullable : BGFieldManagerNullableA<int>
    {
        protected override int Edit(int value, BGFieldViewContext fieldContext) {
            return BGFieldManagerInt.Show(value, fieldContext);
        }
    }
}
