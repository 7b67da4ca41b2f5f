namespace Microsoft.Maui;
