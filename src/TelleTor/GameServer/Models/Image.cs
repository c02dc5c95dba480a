/*
 * Holds an image record and a vote tally. FromJson maps JSON fields onto Image. It parses State by
 * member name when present and otherwise uses the enum's default. ImageVote pairs an image id with
 * a dictionary from float keys to int counts.
 */
using System;
using System.Collections.Generic;
using TelleTor.GameServer.Models.Feed;
using Random = UnityEngine.Random;

namespace TelleTor.GameServer.Models
{
	[System.Serializable]
	public class Image
	{
		public string Id;
		public string FileUrl;
		public int OwnerId;
		public string ImageData;
		public ImageState State;
		public float Value;
		public static Image FromJson(SimpleJSON.JSONNode json)
		{
			Image image = new Image()
			{
				Id = json["Id"],
				FileUrl = json["FileUrl"],
				OwnerId = json["OwnerId"].AsInt,
				ImageData = json["ImageData"], 
				State = (json["State"] != null) ? (ImageState) Enum.Parse(typeof(ImageState), (string) json ["State"]) : default(ImageState),
				Value = json["Value"].AsFloat
			};										


			return image;							
		}										
	}
	
	public class ImageVote
	{
		public string ImageId;
		public Dictionary<float, int> votes;
	}
}
