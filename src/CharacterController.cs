/*
 * Drives one networked character, whether the local player, another client's player or an NPC, on
 * a Unity CharacterController with Photon RPCs. Update applies the fall check and gravity, then
 * hands off to remote-player animation or to NPC logic on the master client. DoMove, DoAttack and
 * DoRandomBehavior are fed by the UI that RoundManager wires up. Deaths, emotes and animation
 * changes go out as RPCs to every client. moveSpeedForShared is the value CharacterSyncManager
 * streams so remote copies animate at the owner's speed, and isDead makes nearly every method a
 * no-op once DoDead has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using MoreMountains.Tools;

public class CharacterController : MonoBehaviour
{
    public bool isNpc;
    public bool isPlayer;
    public bool isDead;
    /// <summary>
    /// True for 0.4 s after EnableAttack; OnHit only kills while it is set.
    /// </summary>
    public bool isAttack;
    /// <summary>
    /// Move speed last computed by DoMove, streamed by CharacterSyncManager and replayed by
    /// AnotherPlayerUpdate on remote copies.
    /// </summary>
    public float moveSpeedForShared;

    [SerializeField] public Canvas playerName;
    [SerializeField] private float characterSpeed = 1;
    [SerializeField] private ParticleSystem hitEffect;

    private Vector3 movement;
    private Vector3 currentDirection = Vector3.zero;
    private Animator animator;
    private Rigidbody rigidbody;
    private PhotonView photonView;

    /// <summary>
    /// Holds an AnimationState value as an int: 0 (Move) leaves the NPC standing, while 1 makes
    /// NpcUpdate walk it forward every frame.
    /// </summary>
    private int npcState;
    /// <summary>
    /// Seconds until the next NPC decision; it starts at 0, so the master client picks a behavior
    /// on its first frame.
    /// </summary>
    private float npcBehaviorInterval;
    private float npcDeltaTime;
    [SerializeField] private float npcSpeedRate;
    [SerializeField] private UnityEngine.CharacterController characterController;
    [SerializeField] private AudioSource footstepSound;
    [SerializeField] private AudioSource hitSound;
    [SerializeField] private AudioSource swingSound;

    /// <summary>
    /// Owner nickname, cached once so DoDead can look the player up by name in player properties.
    /// </summary>
    private string ownerName;

    void Awake()
    {
        rigidbody       = GetComponent<Rigidbody>();
        animator        = GetComponent<Animator>();
        characterController   = GetComponent<UnityEngine.CharacterController>();
        photonView      = GetComponent<PhotonView>();
    }

    void Update()
    {
        if (isDead)
            return;

        // While spectating, a living non-NPC character's name label is raised one unit and filled
        // with the owner's nickname; the activeSelf check makes this run once per character.
        if (!isNpc && MainCameraController.cameraMode == MainCameraController.CameraMode.Spectator && !playerName.gameObject.activeSelf && photonView.owner != null)
        {
            playerName.gameObject.SetActive(true);
            playerName.gameObject.transform.position += new Vector3(0, 1f, 0);
            SetPlayerName(photonView.owner.NickName);
        }

        if (!isNpc && ownerName == null && photonView.owner != null)
        {
            ownerName = photonView.owner.NickName;
        }


        CheckCharacterPosition();

        // Falls at a constant Physics.gravity.y per second while airborne, with no acceleration;
        // with the default gravity that is 9.81 units/s.
        if (!characterController.isGrounded)
            characterController.Move(new Vector3(0, Physics.gravity.y, 0) * Time.deltaTime);

        // Remote players only replay animation. NPCs are driven solely by the master client, and
        // their moves reach other clients through the synced transform.
        if (!isNpc && !isPlayer)
            AnotherPlayerUpdate();
        else if (isNpc && PhotonNetwork.isMasterClient)
            NpcUpdate();
    }

    private void CheckCharacterPosition()
    {
        if (isDead)
            return;

        // Falling below y = -4.75 kills the character on every client through the DoDead RPC.
        if (transform.position.y < -4.75)
            photonView.RPC("DoDead", PhotonTargets.All);
    }

    private void AnotherPlayerUpdate()
    {
        if (isDead)
            return;

        // A non-Empty state on animator layer 1, such as an emote or attack, is reset by Rebind
        // once the owner is moving, so walking cancels it.
        if (!animator.GetCurrentAnimatorStateInfo(1).IsName("Empty"))
            if(moveSpeedForShared != 0)
                RebindAnimator();
        PlayAnimationByState((int)AnimationState.Move, moveSpeedForShared);
    }

    private void NpcUpdate()
    {
        if (isDead)
            return;

        npcDeltaTime += Time.deltaTime;

        // While npcState is 1, the NPC keeps walking along its current heading every frame.
        if (npcState != (int)AnimationState.Move)
            DoRandomMove();

        if (npcDeltaTime > npcBehaviorInterval)
        {
            photonView.RPC("RebindAnimator", PhotonTargets.All);
            // Random.Range with ints excludes the maximum, so this yields 0 or 1, and the interval
            // set below is 4, 5 or 6 seconds.
            npcState = UnityEngine.Random.Range(0, 2);

            if (npcState == (int)AnimationState.Move)
            {
                // A standing NPC plays a random emote half of the time.
                int isIdle = UnityEngine.Random.Range(0, 2);
                if (isIdle != 0)
                    DoRandomBehavior();
            }

            else
            {
                // A walking NPC first turns to a random yaw, which DoRandomMove then follows.
                DoRandomQuaternion();
            }

            npcDeltaTime = 0;
            npcBehaviorInterval = UnityEngine.Random.Range(4, 7);
        }
    }

    private void DoRandomQuaternion()
    {
        if (isDead)
            return;

        transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0);
    }

    private void DoRandomMove()
    {
        if (isDead)
            return;

        if (!animator.GetCurrentAnimatorStateInfo(1).IsName("Empty"))
            RebindAnimator();

        // Ground speed is characterSpeed scaled by npcSpeedRate (for example 1 × 0.5 = 0.5
        // units/s), while the broadcast animation speed stays at characterSpeed × 0.2.
        float currentSpeed = characterSpeed * npcSpeedRate;

        characterController.Move(transform.forward * currentSpeed * Time.deltaTime);
        photonView.RPC("PlayAnimationByState", PhotonTargets.All, (int)AnimationState.Move, characterSpeed * 0.2f);
    }

    public void DoMove(Vector2 newMove)
    {
        if (isDead)
            return;

        var moveSpeedV = newMove.y;
        var moveSpeedH = newMove.x;

        if (!animator.GetCurrentAnimatorStateInfo(1).IsName("Empty"))
            if (moveSpeedV != 0 || moveSpeedH != 0)
                RebindAnimator();

        // With no input, the shared speed drops to zero and the move blend idles.
        if (moveSpeedV == 0 && moveSpeedH == 0)
        {
            moveSpeedForShared = 0;
            PlayAnimationByState((int)AnimationState.Move, 0);
        }
        else
        {
            Transform cameraTransform = Camera.main.transform;

            // Input is mapped into camera space: y runs along the camera's forward axis and x
            // along its right axis.
            Vector3 direction = cameraTransform.forward * moveSpeedV + cameraTransform.right * moveSpeedH;

            // The length is taken before y is dropped and restored afterward, so a tilted camera
            // does not slow the character. For example, a forward of (0, -0.6, 0.8) with full up
            // input flattens to (0, 0, 1) at magnitude 1.
            float moveMagnitude = direction.magnitude;

            direction.y = 0;
            direction = direction.normalized * moveMagnitude;

            if (direction != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(direction);
                // currentDirection starts at zero and eases toward the input direction by
                // Time.deltaTime × 10 each frame.
                currentDirection = Vector3.Slerp(currentDirection, direction, Time.deltaTime * 10);

                double tmpLength = Math.Sqrt((currentDirection.x * currentDirection.x) + (currentDirection.z * currentDirection.z));
                // The horizontal length is snapped: anything under 0.6 becomes 0.5 (for example
                // 0.3 → 0.5, a walk). Otherwise, with forward input of at least 0.6, it becomes 1
                // (a run). The y component is left unchanged.
                if (0.0 < tmpLength && tmpLength < 0.6)
                {
                    currentDirection.x = (float)(0.5 * currentDirection.x / tmpLength);
                    currentDirection.z = (float)(0.5 * currentDirection.z / tmpLength);
                }
                else if (0.6 <= moveSpeedV)
                {
                    currentDirection.x = (float)(1f * currentDirection.x / tmpLength);
                    currentDirection.z = (float)(1f * currentDirection.z / tmpLength);
                }

                characterController.Move(currentDirection * characterSpeed * Time.deltaTime);
                // The same magnitude drives the local blend and is shared for remote copies.
                moveSpeedForShared = currentDirection.magnitude;
                PlayAnimationByState((int)AnimationState.Move, currentDirection.magnitude);
            }
        }
    }

    public void DoRandomBehavior()
    {
        if (isDead)
            return;

        // Picks 1 to 4, i.e. Happy, Wave, Waiting or Laughing, after rebinding every client's
        // animator.
        int state = UnityEngine.Random.Range(1, 5);

        photonView.RPC("RebindAnimator", PhotonTargets.All);
        photonView.RPC("PlayAnimationByState", PhotonTargets.All, state, 0f);
    }

    public void DoAttack()
    {
        if (isDead)
            return;

        // The swing sound plays only locally, while the attack animation is broadcast to all
        // clients.
        swingSound.Play();
        photonView.RPC("PlayAnimationByState", PhotonTargets.All, (int)AnimationState.Attack, 0f);
    }

    public void OnHit(Collider attackedObject)
    {
        if (isDead)
            return;

        // Kills only while the attack window is open and the collider is tagged Character. The
        // target is skipped if it is already dead or if both sides have isPlayer set.
        if (attackedObject.tag == "Character" && isAttack)
        {
            CharacterController attackedCharacter = attackedObject.gameObject.GetComponent<CharacterController>();

            if ((!attackedCharacter.isPlayer || !isPlayer) && !attackedCharacter.isDead)
                attackedCharacter.photonView.RPC("DoDead", PhotonTargets.All);
        }
    }

    [PunRPC]
    public void DoDead()
    {
        // Repeated DoDead RPCs, such as those from the fall check, are ignored after the first.
        if (isDead)
            return;
        
        isDead = true;
        hitEffect.Play();
        hitSound.Play();
        playerName.gameObject.SetActive(true);
        playerName.gameObject.transform.position += new Vector3(0, -1f, 0);

        // Only the owning client of a real player clears its playerAlive property and labels the
        // body with its name. It also returns to the lobby and asks RoundManager whether the round
        // has ended.
        if (!isNpc && photonView.isMine)
        {
            ExitGames.Client.Photon.Hashtable customProperties = PhotonNetwork.player.CustomProperties;
            customProperties["playerAlive"] = false;
            PhotonNetwork.player.SetCustomProperties(customProperties);

            photonView.RPC("SetPlayerName", PhotonTargets.All, FindObjectOfType<PlayerInfo>().user.playerName);

            FindObjectOfType<RoundManager>().DisableJoystick();
            FindObjectOfType<GameInterfaceController>().ShowLobby();
            FindObjectOfType<LobbyInterfaceController>().ShowMain();
            FindObjectOfType<RoundManager>().CheckIsRoundFinished();
        }

        // On a remote copy, if RoundManager still finds the owner marked alive under ownerName, it
        // marks them dead, and the body is labeled with that name.
        if(!isPlayer && !isNpc && ownerName != null && FindObjectOfType<RoundManager>().CheckDisconnectPlayerDead(ownerName))
            photonView.RPC("SetPlayerName", PhotonTargets.All, ownerName);

        // This RPC already runs on every client, so each one refreshes its alive counter and plays
        // Die locally.
        FindObjectOfType<RoundManager>().UpdateAliveCountView();
        PlayAnimationByState((int)AnimationState.Die, 0);
    }

    [PunRPC]
    public void SetPlayerName(string deadPlayerName)
    {
        playerName.gameObject.GetComponentInChildren<Text>().text = deadPlayerName;
    }

    public void EnableAttack()
    {
        isAttack = true;
        // Keeps the hit window open for the 0.4 s wait in LateCall.
        StartCoroutine(LateCall(() =>
        {
            DisableAttack();
        }));
    }

    public void DisableAttack()
    {
        isAttack = false;
    }

    public IEnumerator LateCall(Action callback)
    {
        yield return new WaitForSeconds(.4f);
        callback();
    }

    [PunRPC]
    public void RebindAnimator()
    {
        animator.Rebind();
    }

    /// <summary>
    /// Order matters: the int values 0 to 6 travel over RPCs and are compared with npcState and
    /// Random.Range results.
    /// </summary>
    public enum AnimationState
    {
        Move,
        Happy,
        Wave,
        Waiting,
        Laughing,
        Attack,
        Die
    }

    [PunRPC]
    public void PlayAnimationByState(int animationState, float arg = 0)
    {
        switch ((AnimationState)animationState)
        {
            case AnimationState.Move:
                animator.SetFloat("MoveSpeed", arg);
                break;

            case AnimationState.Happy:
                animator.SetTrigger("Happy");
                break;

            case AnimationState.Wave:
                animator.SetTrigger("Wave");
                break;

            case AnimationState.Waiting:
                animator.SetTrigger("Waiting");
                break;

            case AnimationState.Laughing:
                animator.SetTrigger("Laughing");
                break;

            case AnimationState.Attack:
                animator.SetTrigger("Attack");
                break;
            case AnimationState.Die:
                animator.SetTrigger("Die");
                break;
        }
    }

    public void PlayFootStepSound()
    {
        // Only the locally controlled character plays footsteps.
        if(isPlayer)
            footstepSound.Play();
    }
}
