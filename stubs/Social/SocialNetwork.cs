// Stands in for the social network (friends, leaderboards, invites): it holds what was posted to it.
using System.Collections.Generic;
using System.Linq;

namespace Social
{
    public class Friend
    {
        public string Id;
        public string Name;
        public string AvatarUrl;
    }

    public static class SocialNetwork
    {
        public static string MyId = "me";
        public static string MyName = "Me";
        public static readonly List<Friend> Friends = new List<Friend>();
        public static readonly List<string> Invites = new List<string>();
        static readonly Dictionary<string, Dictionary<string, int>> boards = new Dictionary<string, Dictionary<string, int>>();

        public static void PostScore(string board, string playerId, int score)
        {
            Dictionary<string, int> scores;
            if (!boards.TryGetValue(board, out scores)) boards[board] = scores = new Dictionary<string, int>();
            int best;
            if (!scores.TryGetValue(playerId, out best) || score > best) scores[playerId] = score;
        }

        public static List<KeyValuePair<string, int>> GetScores(string board)
        {
            Dictionary<string, int> scores;
            if (!boards.TryGetValue(board, out scores)) return new List<KeyValuePair<string, int>>();
            return scores.OrderByDescending(s => s.Value).ToList();
        }

        public static void Invite(IEnumerable<string> ids) { Invites.AddRange(ids); }

        public static void Reset()
        {
            Friends.Clear();
            Invites.Clear();
            boards.Clear();
        }
    }
}
