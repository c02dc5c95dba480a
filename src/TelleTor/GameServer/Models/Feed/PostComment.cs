using SimpleJSON;

namespace TelleTor.GameServer.Models.Feed
{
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
