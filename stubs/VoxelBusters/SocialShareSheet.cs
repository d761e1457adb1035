// Stands in for the Voxel Busters native plug-in's share sheet and its result.
namespace VoxelBusters.NativePlugins
{
	public enum eShareResult { CLOSED }

	public class SocialShareSheet
	{
		public string Text { get; set; }
		public string URL { get; set; }
		public string ImagePath { get; private set; }

		public void AttachImageAtPath(string path)
		{
			ImagePath = path;
		}
	}
}
