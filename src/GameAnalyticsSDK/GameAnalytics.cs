/*
 * Declares four enums for analytics event values: error severity, resource flow, gender and
 * progression status, each with Undefined as 0.
 */
using SimpleJSON;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Undefined = 0,
        Debug = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        Critical = 5
    }

    public enum GAResourceFlowType
    {
        Undefined = 0,
        Source = 1,
        Sink = 2
    }

    public enum GAGender
    {
        Undefined = 0,
        /// <summary>
        /// Follows Undefined, so male is 1 and female is 2.
        /// </summary>
        male,
        female
    }

    public enum GAProgressionStatus
    {
        Undefined = 0,
        Start = 1,
        Complete = 2,
        Fail = 3
    }
}
