using UnityEngine;

/// <summary>
/// Answers the pending Play Games invitation once its room has connected or failed. The game keeps
/// no invitation of its own, so both answers only log.
/// </summary>
public class InvitationManager
{
    private static InvitationManager sInstance = new InvitationManager();

    public static InvitationManager Instance
    {
        get { return sInstance; }
    }

    public void Clear()
    {
        Debug.Log("InvitationManager: invitation cleared.");
    }

    public void DeclineInvitation()
    {
        Debug.Log("InvitationManager: invitation declined.");
    }
}
