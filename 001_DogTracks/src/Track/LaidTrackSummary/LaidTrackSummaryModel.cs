/*
 * Holds one laid track's summary for data binding: fields marked ObservableProperty get
 * toolkit-generated properties that raise change notifications, while the plain public fields
 * raise none.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace DogTracks.Track.LaidTrackSummary
{
    /// <summary>
    /// MVVM たる Model.
    /// プロパティ変化を知らせる機能を持つ。
    /// Property, Toolkittを使っているので、プロパティの変更チェック等は自動実行される。
    /// </summary>
    public partial class LaidTrackSummaryModel : ObservableObject
    {
        public LaidTrackSummaryModel()
        {
        }

        /// <summary>
        /// TrackId and both recording timestamps are plain fields, so assigning them notifies
        /// nothing and a bound view won't refresh.
        /// </summary>
        public long TrackId;

        /// <summary>
        /// The toolkit generates a PascalCase property, such as TrackName, from each marked field;
        /// write through it, since assigning the field directly skips notification.
        /// </summary>
        [ObservableProperty]
        public string trackName;
        [ObservableProperty]
        public string dogName;
        public DateTime? RecordingStartedUtc;
        public DateTime? RecordingStoppedUtc;
        [ObservableProperty]
        public double distancePerson;
        [ObservableProperty]
        public double distanceDog;
        [ObservableProperty]
        public int durationPerson;
        [ObservableProperty]
        public int durationDog;
        /// <summary>
        /// Nothing in this class derives this string from the integer durations above, so whoever
        /// fills the model must keep them consistent.
        /// </summary>
        [ObservableProperty]
        public string duration;
        [ObservableProperty]
        public string trackNotes;

        /// <summary>
        /// 記事リスト
        /// </summary>
        /// <value>The articles.</value>
        [ObservableProperty]
        public ObservableCollection<ArticleLocation>? articles = new ObservableCollection<ArticleLocation>();

        /// <summary>
        /// 天気リスト
        /// </summary>
        /// <value>The weathers.</value>
        [ObservableProperty]
        public ObservableCollection<Weather>? weathers = new ObservableCollection<Weather>();

        /// <summary>
        /// Nullable, so a missing temperature is null rather than zero; nothing here ties
        /// ShowTemperature to whether it has a value.
        /// </summary>
        [ObservableProperty]
        public double? temperature;

        [ObservableProperty]
        public bool showTemperature;
    }
}
