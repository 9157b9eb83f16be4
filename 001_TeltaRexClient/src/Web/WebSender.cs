/*
 * Runs a WWW request inside a coroutine and reports its outcome through a callback, with a
 * wall-clock timeout. CallWwwWithTimeout hands the polling routine to the injected
 * ICoroutineStarter; the routine checks isDone after each short wait and then builds a single
 * WwwResponse for a timeout, a success or an error.
 */
using System;
using System.Collections;
using TeltaRex.Client.Web.DTO;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using UnityEngine;

namespace TeltaRex.Client.Web
{
    public class WebSender
    {
        private const int defaultTimeoutMillis = 8000;
        private const float aFrame = 0.016f;

        private readonly ICoroutineStarter coroutineStarter;

        public WebSender(ICoroutineStarter coroutineStarter)
        {
            this.coroutineStarter = coroutineStarter;
        }

        public delegate void WwwResponseCompleted(TeltaRex.Client.Web.DTO.WwwResponse wwwResponse);

        public delegate void TimeoutDelegate();

        public void CallWwwWithTimeout(WWW www, WwwResponseCompleted wwwResponseCallback, int timeoutMs = defaultTimeoutMillis)
        {
            coroutineStarter.StartChildCoroutine(GetWwwResponseWithTimeout(www, wwwResponseCallback, timeoutMs)); 
        }

        private IEnumerator GetWwwResponseWithTimeout(WWW www, WwwResponseCompleted wwwResponseCallback, int timeoutMs)
        {
            var entryTime = DateTime.Now;

            while (!www.isDone)
            {
                // The deadline is entry time plus timeoutMs and is checked only between waits;
                // with 8000 ms the timeout fires at the first poll after eight seconds have
                // passed, and the routine then stops without reading the response.
                var timeoutEndTime = entryTime.AddMilliseconds(timeoutMs);
                if (timeoutEndTime < DateTime.Now)
                {
                    SPLogger.LogWarning("Request towards " + www.url + " timeout after " + timeoutMs + " milliseconds.");
                    wwwResponseCallback(new WwwResponse { timeout = true, url = www.url});
                    yield break;
                }

                yield return new WaitForSeconds(aFrame); //Yield a Frame
            }

            // A null error means success; a non-null error, even an empty one, takes the error
            // branch, though HasError treats empty error text as no error.
            if (www.error == null)
            {
                wwwResponseCallback(new WwwResponse { body = www.text, url = www.url });
            }
            else
            {
                wwwResponseCallback(new WwwResponse { error = www.error, body = www.text, url = www.url });
            }
        }
    }
}
