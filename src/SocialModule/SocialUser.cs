/*
 * A user record implementing ISocialUser. Id and Name are fixed after construction, while Avatar
 * and Link stay settable. One constructor takes an optional avatar texture, used by the platform
 * services. The other takes a link, which FriendContentTilerDemo downloads the friend's picture
 * from.
 */
using UnityEngine;


namespace SocialModule {
	internal class SocialUser : ISocialUser {
		public SocialUser(string id, string name, Texture2D avatar = null) {
			this.Id = id;
			this.Name = name;
            Avatar = avatar;
		}

        public SocialUser(string id, string name, string link)
        {
            this.Id = id;
            this.Name = name;
            this.Link = link;
        }

		public string Id { get; private set; }

		public string Name { get; private set; }

		public Texture2D Avatar { get; set; }

        public string Link { get; set; }
	}
}
