/*
 * Turns one post node into a Post field by field, then adds one PostComment per node of its
 * Comments array, made by PostComment.CreateFromJson and kept in the array's order.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace TelleTor.GameServer.Models.Feed
{
	/// <summary>
	/// A feed post as Feed/List answers it, with its comments.
	/// </summary>
	public class Post
	{
		public string Id;
		public int UserId;
		public string DisplayName;
		public string Text;
		public string Created;
		public int Likes;
		public List<PostComment> Comments;

		public static Post CreateFromJson(JSONNode json)
		{
			Post post = new Post()
			{
				Id = json["Id"].Value,
				UserId = json["UserId"].AsInt,
				DisplayName = json["DisplayName"].Value,
				Text = json["Text"].Value,
				Created = json["Created"].Value,
				Likes = json["Likes"].AsInt,
				Comments = new List<PostComment>(),
			};
			// Comments is already an empty list here, so a post whose json has no Comments array
			// still gives an empty list rather than null.
			if(json["Comments"].AsArray != null)
			{
				foreach(JSONNode comment in json["Comments"].AsArray)
				{
					post.Comments.Add(PostComment.CreateFromJson(comment));
				}
			}
			return post;
		}
	}
}
