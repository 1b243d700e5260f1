// Stand-in for the LZMA SDK (SevenZip): the code imports the namespace SevenZip.Compression.LZMA
// and never calls it, so only the namespace is declared here.
namespace SevenZip.Compression.LZMA
{
    // Gives the namespace a member so that `using SevenZip.Compression.LZMA;` compiles.
    internal static class NamespaceMarker
    {
    }
}
