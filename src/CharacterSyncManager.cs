/*
 * Keeps remote copies of a character in step over Photon: the owner streams its pose, shared move
 * speed and NPC flag, and every other client eases toward the last received pose each frame.
 */
using UnityEngine;

public class CharacterSyncManager : Photon.MonoBehaviour
{
    private Vector3 correctPlayerPos = Vector3.zero;
    private Quaternion correctPlayerRot = Quaternion.identity;
    [SerializeField]
    private float speed = 10;

    void Update()
    {
        if (!photonView.isMine)
        {
            UnityEngine.CharacterController photonTarget = GetComponent<UnityEngine.CharacterController>();
            // Each frame closes Time.deltaTime × speed of the remaining gap, about a third at 30
            // fps with speed 10.
            photonTarget.transform.position = Vector3.Lerp(transform.position, correctPlayerPos, Time.deltaTime * speed);
            photonTarget.transform.rotation = Quaternion.Lerp(transform.rotation, correctPlayerRot, Time.deltaTime * speed);
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            UnityEngine.CharacterController photonCharacter = GetComponent<UnityEngine.CharacterController>();

            stream.SendNext(photonCharacter.transform.position);
            stream.SendNext(photonCharacter.transform.rotation);

            CharacterController character = GetComponent<CharacterController>();
            // The reading branch must take values in exactly this order: position, rotation,
            // speed, NPC flag.
            stream.SendNext(character.moveSpeedForShared);
            stream.SendNext(character.isNpc);
        }

        else
        {
            correctPlayerPos = (Vector3)stream.ReceiveNext();
            correctPlayerRot = (Quaternion)stream.ReceiveNext();

            CharacterController character = GetComponent<CharacterController>();
            character.moveSpeedForShared = (float)stream.ReceiveNext();
            character.isNpc = (bool)stream.ReceiveNext();
        }
    }
}
