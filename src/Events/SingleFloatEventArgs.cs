/*
 * Event data carrying one float, which a handler can read or replace through Value after
 * construction.
 */
using System;

namespace GlasshouseEngine.Events
{
    public class SingleFloatEventArgs : EventArgs
    {
        private float _float;

        public SingleFloatEventArgs(float arg)
        {
            this._float = arg;
        }

        public float Value
        {
            get
            {
                return _float;
            }
            set
            {
                this._float = value;
            }
        }
    }
}
