/*
 * Response shape for a password-recovery request with a message payload, plus an input body that
 * carries the email.
 */
using System;

#pragma warning disable 0109
namespace RecoverPasswordResponse
{
    [Serializable]
    public class Payload
    {
        public string message;
    }

    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }
    
    #region INPUT
    [Serializable]
    public class InputParams
    {
        public string email;
    }
    #endregion
}
