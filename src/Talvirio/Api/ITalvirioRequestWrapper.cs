/*
 * Describes a request to send: its verb, body, response types by status code, authentication and
 * timeout.
 */
using System;
using System.Collections.Generic;

namespace Talvirio.Api
{
    public interface ITalvirioRequestWrapper
    {
        TalvirioVerb Verb { get; }
        ITalvirioRequest Request { get; }
        Dictionary<int, Type> Responses { get; }
        bool IsAuthenticated { get; }
        float TimeOut { get; }
    }
}
