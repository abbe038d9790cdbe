/*
 * Holds a friends leaderboard: the local user, their position, and friends in order.
 */
using System.Collections.Generic;

namespace PrideLin.Social {
    public class OrderedScoreList
    {
        public SocialFriend localUser;
        public int userPositionInOrderedList;
        public List<SocialFriend> orderedFriends = new List<SocialFriend>();
    }
}
