/*
 * Declares the result contract that Google Play API callbacks receive, with a status to inspect.
 */
using UnityEngine;

namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result
    {
        Status getStatus();
    }
    public interface ResultCallback<R> where R : Result
    {
        void onResult(R arg_Result_1);
    }
}
