/*
 * Carries the version the app expects (TargetVersionId) and the version stored in the file
 * (SourceVersionId). VersionMessage picks the text shown to the user by comparing the two.
 */
using System;
namespace BrilaTix.ShareServices
{
    public class InvalidJsonFileVersionException : Exception
    {
        public int TargetVersionId { get; private set; }

        public int SourceVersionId { get; private set; }

        public string VersionMessage
        {
            get
            {
                // Equal versions also fall through to the older-version text. For example, target
                // 1 with source 2 gives the newer text.
                if (SourceVersionId > TargetVersionId)
                {
                    return "The file was created by a newer version of DogTracks! Please update and try again!";
                }
                else
                {
                    return "The file was created by a older version of DogTracks! Please update sending and receiving phones to the latest version and try again!";
                }
            }
        }

        public InvalidJsonFileVersionException(int targetVersionId, int sourceVersionId)
        {
            TargetVersionId = targetVersionId;
            SourceVersionId = sourceVersionId;
        }
    }
}
