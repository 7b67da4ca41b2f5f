/*
 * Android helper that walks a view group depth-first and lazily yields every descendant view of
 * type T, each child before that child's own descendants.
 */
using Android.Views;

namespace DogTracks
{
    public static class ViewGroupExtensions
    {
        /// <summary>
        /// All views of type T below the view group (children, their children, ...).
        /// </summary>
        public static IEnumerable<T> GetChildrenOfType<T>(this ViewGroup viewGroup) where T : Android.Views.View
        {
            for (var i = 0; i < viewGroup.ChildCount; i++)
            {
                var child = viewGroup.GetChildAt(i);

                if (child is T view)
                    yield return view;

                // A child group is searched even after it was yielded itself as a T, so nested
                // matches are not skipped.
                if (child is ViewGroup childGroup)
                {
                    foreach (var grandChild in childGroup.GetChildrenOfType<T>())
                        yield return grandChild;
                }
            }
        }
    }
}
