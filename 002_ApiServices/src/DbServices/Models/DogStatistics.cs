/*
 * Holds totals over a dog's tracks and derives per-track averages from them; each average divides
 * a total by NofTracks and returns 0 when there are no tracks, rather than dividing by zero.
 */
using System;

namespace BrilaTix.DbServices.Models
{
    public class DogStatistics
    {
        public int NofTracks { get; set; }
        public int TotalLength { get; set; }
        public int TotalTime { get; set; }
        public int TotalFlags { get; set; }
        public int FoundFlags { get; set; }

        public int AverageTime
        {
            get
            {
                // Integer division truncates, so TotalTime 250 over 3 tracks gives 83, and the
                // same happens for AverageLength.
                return (NofTracks != 0)
                    ? TotalTime / NofTracks
                    : 0;
            }
        }

        public int AverageLength
        {
            get
            {
                return (NofTracks != 0)
                    ? TotalLength / NofTracks
                    : 0;
            }
        }

        public int AverageFlags
        {
            get
            {
                // Rounds instead of truncating: 8 flags over 3 tracks is 2.67, giving 3.
                // Math.Round rounds midpoints to even, so 5 flags over 2 tracks gives 2.
                return (NofTracks != 0)
                    ? (int)Math.Round((double)TotalFlags / NofTracks, 0)
                    : 0;
            }
        }

        public int AverageFlagsFound
        {
            get
            {
                return (NofTracks != 0)
                    ? (int)Math.Round((double)FoundFlags / NofTracks, 0)
                    : 0;
            }
        }
    }
}
