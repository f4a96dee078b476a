// Stand-in for UnityEngine: AssetBundleRequest, the operation of AssetBundle.LoadAssetAsync.
namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object m_Asset;

		internal AssetBundleRequest(Object asset) { m_Asset = asset; }

		public Object asset { get { return m_Asset; } }
	}
}
