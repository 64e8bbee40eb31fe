/*
 * Base for restore flows: after Start, the flow raises successEvent or failEvent and the owner
 * answers through OnSubscribeSuccess or OnSubscribeError.
 */
using System;

namespace Syvelix.BravaVo
{
    public abstract class RestoreFlow
    {
        public Action successEvent;
        public Action<String> failEvent;

        public abstract void Start();
        public abstract void OnSubscribeSuccess();
        public abstract void OnSubscribeError();
    }
}
