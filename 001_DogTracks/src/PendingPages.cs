// Page types whose own files wait for a later issue (excluded in DogTracks.csproj): the route table in AppShell
// and the view models name them. The issue that brings a page into the build deletes its line here.
