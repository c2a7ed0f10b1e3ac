// Stand-ins for the ArabicSupport and Coherent.Noise plug-ins: the game names their namespaces in
// using lines and calls nothing of them. Empty namespaces exist only inside one compilation, so
// src/Game.csproj compiles this file and stubs/Stubs.csproj leaves it out.
namespace ArabicSupport { }
namespace Coherent.Noise { }
namespace Coherent.Noise.Generator { }
namespace Coherent.Noise.Transformer { }
namespace Coherent.Noise.Combiner { }
namespace Coherent.Noise.Modifier { }
