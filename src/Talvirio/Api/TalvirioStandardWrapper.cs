/*
 * An immutable bundle of what one API call needs: the verb, the request, a map from status code to
 * the response type to parse, whether to authenticate, and a timeout. TalvirioHandler reads
 * Responses to choose how to parse each answer.
 */
using System;
using System.Collections.Generic;

namespace Talvirio.Api
{
    public class TalvirioStandardWrapper : ITalvirioRequestWrapper
    {
        public TalvirioStandardWrapper(TalvirioVerb verb, ITalvirioRequest request, Dictionary<int, Type> responses, bool authenticated, float timeOut)
        {
            Verb = verb;
            Request = request;
            Responses = responses;
            IsAuthenticated = authenticated;
            TimeOut = timeOut;
        }

        public TalvirioVerb Verb { get; private set; }
        public ITalvirioRequest Request { get; private set; }
        public Dictionary<int, Type> Responses { get; private set; }
        public bool IsAuthenticated { get; private set; }
        public float TimeOut { get; private set; }
    }
}
