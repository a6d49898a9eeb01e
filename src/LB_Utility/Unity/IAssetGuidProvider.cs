/*
 * Lets an asset's GUID string be read and set.
 */
namespace LB_Utility.Unity
{
    public interface IAssetGuidProvider
    {
        string strGuid { get; set; }
    }
}
