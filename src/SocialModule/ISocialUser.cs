/*
 * A social account's id, name, profile link and settable avatar texture.
 */
using UnityEngine;

namespace SocialModule
{
	public interface ISocialUser
	{
		string Id { get; }
		string Name { get; }
		Texture2D Avatar { get; set; }
        string Link { get; }
    }
}
