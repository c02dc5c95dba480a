using SimpleJSON;

namespace TelleTor.GameServer.Models.Feed
{
	/// <summary>
	/// A comment on a feed post, as Feed/List and Feed/CreatePostComment answer it.
	/// </summary>
	public class PostComment
	{
		public string Id;
		public string PostId;
		public int UserId;
		public string DisplayName;
		public string Text;

		public static PostComment CreateFromJson(JSONNode json)
		{
			return new PostComment()
			{
				Id = json["Id"].Value,
				PostId = json["PostId"].Value,
				UserId = json["UserId"].AsInt,
				DisplayName = json["DisplayName"].Value,
				Text = json["Text"].Value,
			};
		}
	}
}
