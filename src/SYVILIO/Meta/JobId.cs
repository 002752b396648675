using System;

namespace SYVILIO.Meta
{
    /// <summary>
    /// A job id that converts to and from its string. In JSON: {"id": "pyromancer"}.
    /// </summary>
    [Serializable]
    public struct JobId
    {
        public string id;

        public static implicit operator JobId(string id)
        {
            return new JobId { id = id };
        }

        public static implicit operator string(JobId jobId)
        {
            return jobId.id;
        }
    }
}
