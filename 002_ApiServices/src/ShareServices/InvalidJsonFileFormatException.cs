/*
 * Thrown by ShareTrackManager.Deserialize when the track file fails schema validation.
 */
using System;
namespace BrilaTix.ShareServices
{
    public class InvalidJsonFileFormatException : Exception
    {
        public InvalidJsonFileFormatException()
        {
        }
    }
}
