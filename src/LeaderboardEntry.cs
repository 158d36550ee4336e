/*
 * Holds one LeaderBoardUserDAO, given at construction, in a public field.
 */
using UnityEngine;

public class LeaderboardEntry
{
    public UnityBSONClient.LeaderBoardUserDAO data;

    public LeaderboardEntry(UnityBSONClient.LeaderBoardUserDAO data)
    {
        this.data = data;
    }
}
