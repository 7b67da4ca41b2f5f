/*
 * Holds a new track's summary for binding; the toolkit's source generator turns each
 * [ObservableProperty] field into a change-notifying property, while the id and recording times
 * are plain fields.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;

namespace DogTracks.Track.NewTrackSummary
{
	public partial class NewTrackSummaryModel : ObservableObject
	{
		public long TrackId;
		public DateTime? RecordingStartedUtc;
		public DateTime? RecordingStoppedUtc;

		[ObservableProperty]
		public string trackName;

		[ObservableProperty]
		public int duration;

		[ObservableProperty]
		public double distance;

		/// <summary>
		/// Starts as an empty collection; adding or removing items notifies through the collection
		/// itself, not through the generated property.
		/// </summary>
		[ObservableProperty]
		public ObservableCollection<ArticleLocation> articles = new ObservableCollection<ArticleLocation>();
	}
}
