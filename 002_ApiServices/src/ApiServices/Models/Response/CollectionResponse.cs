/*
 * Holds an API list answer as a Response that also enumerates its items; the items are copied into
 * a private list when it is built, and none of the members shown here change them afterwards.
 */
using System.Collections;
using System.Collections.Generic;

namespace BrilaTix.ApiServices.Models.Response
{
    // A list answer of the API (a JSON array)
    public class CollectionResponse<T> : Response, IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        public CollectionResponse()
        {
        }

        public CollectionResponse(IEnumerable<T> items)
        {
            // If items is null, AddRange throws ArgumentNullException.
            _items.AddRange(items);
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
