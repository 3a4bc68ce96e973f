/*
 * Names outcome categories, with None first as the default value zero.
 */
using System;

namespace GarneVel
{
    public enum Results
    {
        None,
        Success,
        HttpError,
        Busy,
        Cancel,
        TimeOut,
        NotFound,
        Exception,
        NoLogin,
        UnknowError,
        Auth
    }
}
