// Namespaces that files of this assembly import but that hold no type they use.
namespace SelviZa.DataInteroperability3DPoints.FileFormat
{
}

namespace SelviZa.FoundationT
{
}
