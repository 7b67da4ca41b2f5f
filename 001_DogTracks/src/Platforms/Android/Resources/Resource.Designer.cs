namespace DogTracks {
    
    
    public partial class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
        public Resource() {
        }
    }
}
