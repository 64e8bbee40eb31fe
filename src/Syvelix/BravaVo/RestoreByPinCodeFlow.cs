/*
 * Extends RestoreFlow with PIN-stage result events, a user-close event and owner hooks for PIN
 * results.
 */
using System;

namespace Syvelix.BravaVo
{
    public abstract class RestoreByPinCodeFlow : RestoreFlow
    {
        public Action successPinCodeEvent;
        public Action failPinCodeEvent;
        public Action finishEvent;

        public abstract void OnSubscribeByPinCodeSuccess();
        public abstract void OnSubscribeByPinCodeError();
    }
}
