using Autodesk.Revit.DB.PointClouds;

namespace CloudWorx;

internal class BasicPointCloudEngine : IPointCloudEngine
{
    private readonly PointCloudEngineType m_type;

    public BasicPointCloudEngine(PointCloudEngineType type)
    {
        m_type = type;
    }

    /// <summary>
    /// For the CloudWorx type the identifier is taken as the project file path. Any other type
    /// returns null.
    /// </summary>
    public IPointCloudAccess CreatePointCloudAccess(string identifier)
    {
        if (m_type == PointCloudEngineType.CloudWorx)
        {
            // The input identifier is the path to our cwproj
            return new CwPointCloud(identifier);
        }


        return null;
    }

    public void Free()
    {
        // Revit would call this function when it unregister the engine; 
        // we should do clean-up here - we do nothing for now.
    }
}
