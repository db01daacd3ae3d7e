/*
 * Holds the signed-in User, starting with an empty one at Start.
 */
using UnityEngine;

[System.Serializable]
public class PlayerInfo : MonoBehaviour
{
    public User user;

    void Start()
    {
        user = new User();
    }
}
