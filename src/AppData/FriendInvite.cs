/*
 * Pairs a name string with an info string, both set at construction.
 */
using AppData;

namespace AppData
{
    public class FriendInvite
    {
		public FriendInvite(string name, string info){
			this.name = name;
			this.info = info;
		}

		public string name{get;set;}
        public string info {get;set;}
    }
}
