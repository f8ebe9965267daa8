// Lets the test project reach the internal Settings class.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
