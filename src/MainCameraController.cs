/*
 * Moves the main camera every LateUpdate according to the static cameraMode: a fixed lobby view, a
 * player-steered orbit around the target, or a trailing spectator view. Both target and cameraMode
 * are static so other classes can switch them. In play and spectator modes a missing, dead or NPC
 * target switches to spectator and picks a living player, and a raycast pulls the camera in front
 * of anything between the pivot and the camera.
 */
using UnityEngine;

public class MainCameraController : MonoBehaviour
{
    // target
    [SerializeField]
    public static GameObject target;
    [SerializeField]
    public static CameraMode cameraMode;

    // play mode
    public float currentX = 0.0f;
    public float currentY = 0.0f;
    private Vector3 currentCameraPosition = Vector3.zero;
    /// <summary>
    /// Helper transform created in Start, used only to aim the occlusion raycast from the pivot
    /// toward the camera.
    /// </summary>
    private GameObject raycastPositionObject;
    private Vector2 lastPoint;

    /// <summary>
    /// Play-mode pivot offset from the target: 1 unit along -x and 2.5 up. playModeSensitivityY
    /// scales both currentX and currentY into degrees.
    /// </summary>
    public float playModeX = -1f;
    public float playModeY = 2.5f;
    public float playModeDistance = 5.0f;
    public float playModeSensitivityY = 5f;

    // spectator mode
    public float spectatorModeDistance = 10f;
    public float spectatorModeY = 3f;
    public float spectatorModeZ = 2f;

    public enum CameraMode
    {
        Lobby, Play, Spectator
    }
    void Start()
    {
        cameraMode = CameraMode.Lobby;

        raycastPositionObject = new GameObject();
        Input.simulateMouseWithTouches = true;
    }

    void LateUpdate()
    {
        if (cameraMode == CameraMode.Play || cameraMode == CameraMode.Spectator)
        {
            // If no living non-NPC character exists, target stays as it was, and the modes below
            // return early when it is null.
            if (target == null || target.GetComponent<CharacterController>().isDead || target.GetComponent<CharacterController>().isNpc) {
                cameraMode = CameraMode.Spectator;
                ChangeTargetRamdomAlivePlayer(); 
            }
        }

        switch (cameraMode)
        {
            case CameraMode.Lobby: LobbyMode(); break;
            case CameraMode.Play: PlayMode(); break;
            case CameraMode.Spectator: SpectatorMode(); break;
        }
    }

    void LobbyMode()
    {
		Vector3 lobbycameraPosition = new Vector3 (-0.132f, 8.42f, -5.93f);
		// A factor of deltaTime times 5 closes about 8 percent of the gap per frame at 60 fps,
		// easing in rather than jumping.
		transform.position = Vector3.Lerp(transform.position, lobbycameraPosition, Time.deltaTime * 5);
        transform.rotation = Quaternion.Euler(7.443f, 0, 0);
    }

    void PlayMode()
    {
        if (target == null) return;

        Vector3 targetDistance = new Vector3(0, 0, -playModeDistance);                                // 타겟과 카메라간 거리를 구함
        // Example: currentX 18 with sensitivity 5 is a 90 degree yaw, turning the offset (0, 0,
        // -5) into (-5, 0, 0), so the camera sits on the -x side of the pivot.
        Quaternion offsetRotation = Quaternion.Euler(currentY * playModeSensitivityY, currentX * playModeSensitivityY, 0); // 각도를 계산해서 쿼터니언 값으로 넘김
                                                                                                     // 캐릭터 키 만큼 위치 
        currentCameraPosition.x = target.transform.position.x + playModeX;
        currentCameraPosition.y = target.transform.position.y + playModeY;
        currentCameraPosition.z = target.transform.position.z;                       // 타겟 위치
        transform.position = currentCameraPosition + (offsetRotation * targetDistance);                   // 타겟 위치에서 보넨 후 오프셋 회전값을 곱해서 카메라 시선 변경
        transform.LookAt(currentCameraPosition);


        float distance = Vector3.Distance(target.transform.position, transform.position);
        raycastPositionObject.transform.position = currentCameraPosition;
        raycastPositionObject.transform.LookAt(transform.position);
        RaycastHit hit;
        // A missed ray leaves hit at its default, point zero, which the check below reads as no
        // obstacle; the ray length is measured from the target, not the pivot.
        Physics.Raycast(raycastPositionObject.transform.position, raycastPositionObject.transform.forward, out hit, distance);
        if (hit.point != Vector3.zero)
        {
            transform.position = hit.point;
            transform.LookAt(currentCameraPosition);
        }
    }
    void SpectatorMode()
    {
        if (target == null) return;

        Vector3 targetDistance = new Vector3(0, 0, -spectatorModeDistance);
        currentCameraPosition.x = target.transform.position.x;
        currentCameraPosition.y = target.transform.position.y + spectatorModeY;
        currentCameraPosition.z = target.transform.position.z - spectatorModeZ;

        // Eases toward 3 units above and 12 behind the target along -z (2 plus 10), using
        // deltaTime as the factor.
        transform.position = Vector3.Lerp(transform.position, currentCameraPosition + targetDistance, Time.deltaTime);    // 스펙테이터는 일정하게 바라봄
        transform.LookAt(target.transform.position);


        float distance = Vector3.Distance(target.transform.position, transform.position);
        raycastPositionObject.transform.position = currentCameraPosition;
        raycastPositionObject.transform.LookAt(transform.position);
        RaycastHit hit;
        Physics.Raycast(raycastPositionObject.transform.position, raycastPositionObject.transform.forward, out hit, distance);
        if (hit.point != Vector3.zero)
        {
            transform.position = hit.point;
            transform.LookAt(target.transform.position);
        }
    }

    public void ChangeTargetRamdomAlivePlayer()
    {
        GameObject[] allCharacter = GameObject.FindGameObjectsWithTag("Character");
        for (int i = 0; i < allCharacter.Length; i++)
        {
            CharacterController cc = allCharacter[i].gameObject.GetComponent<CharacterController>();
            if (!cc.isNpc && !cc.isDead)
            {
                target = cc.gameObject;
                break;
            }
        }
    }

    public void ChangeTargetNextAlivePlayer()
    {
        if (target == null) return;
        string name = target.gameObject.GetComponent<PhotonView>().owner.NickName;

        GameObject[] allCharacter = GameObject.FindGameObjectsWithTag("Character");
        // start after the current target, so every alive player takes a turn
        int current = System.Array.IndexOf(allCharacter, target);
        // Example: with 4 characters and the target at index 2, indices 3, 0, 1, 2 are checked; a
        // target missing from the array gives -1, so the scan starts at 0. Characters whose owner
        // nickname equals the target's are skipped, and if none qualifies target stays.
        for (int n = 1; n <= allCharacter.Length; n++)
        {
            int i = (current + n) % allCharacter.Length;
            CharacterController cc = allCharacter[i].gameObject.GetComponent<CharacterController>();
            if (!cc.isNpc && !cc.isDead)
            {
                string targetName = allCharacter[i].gameObject.GetComponent<PhotonView>().owner.NickName;
                if (name != targetName)
                {
                    target = cc.gameObject;
                    break;
                }

            }
        }
    }
}
