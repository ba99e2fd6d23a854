/*
 * Exception type that carries only a message, passed on to Exception.
 */
using System;

public class IntentionallyCausedException : Exception
{
    public IntentionallyCausedException(string Message) : base(Message)
    {
    }
}
