// The shared helpers are internal classes; the plug-ins that share them (021 user, 018 system) and the tests see them.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ObdaZo")]
[assembly: InternalsVisibleTo("PelsaVex")]
[assembly: InternalsVisibleTo("Backend.Tests")]
