// Stand-in for UnityEngine: AssetBundleCreateRequest, the operation of AssetBundle.LoadFromFileAsync.
namespace UnityEngine
{
	public class AssetBundleCreateRequest : AsyncOperation
	{
		readonly AssetBundle m_AssetBundle;

		internal AssetBundleCreateRequest(AssetBundle bundle) { m_AssetBundle = bundle; }

		public AssetBundle assetBundle { get { return m_AssetBundle; } }
	}
}
