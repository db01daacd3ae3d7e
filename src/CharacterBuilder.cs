/*
 * Spawns networked characters at a fixed table of 39 ground positions. The player character goes
 * to a random entry and replaces any character already standing at the same x and z. NPCs fill the
 * table from its first entry, cycling through the selected character names. Players and NPCs are
 * marked through their CharacterController flags and put on different layer pairs.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterBuilder : Photon.PunBehaviour {
    public int playerIndex;

    /// <summary>
    /// Valid indices are 0 to 38; playerIndex keeps the index last drawn by
    /// BuildPlayerCharacterOnServer.
    /// </summary>
    public Vector3[] generatePosition = { new Vector3(-34.13f, 0.05f, -2.41f), new Vector3(-32.44f, 0.05f, -1.36f), new Vector3(-30.25f, 0.05f, -1.35f), new Vector3(-18.78f, 0.05f, -2.38f), new Vector3(-16.15f, 0.05f, -0.75f), new Vector3(-14.35f, 0.05f, -3.65f), new Vector3(-7.87f, 0.05f, -5.08f), new Vector3(-6.7f, 0.05f, -6.9f), new Vector3(-4.23f, 0.05f, -5.42f), new Vector3(3.48f, 0.05f, -6.3f), new Vector3(6.44f, 0.05f, -5.62f), new Vector3(9.16f, 0.05f, -7.55f), new Vector3(14.11f, 0.05f, -13.07f), new Vector3(17.09f, 0.05f, -13.49f), new Vector3(24.39f, 4f, -12.65f), new Vector3(28.41f, 4f, -15.15f), new Vector3(15.11f, 0.05f, -3.84f), new Vector3(13.56f, 0.05f, -1.35f), new Vector3(13.09f, 0.05f, 7.57f), new Vector3(15.11f, 0.05f, 8.82f), new Vector3(13.08f, 0.05f, 12.09f), new Vector3(9.73f, 0.05f, 22.06f), new Vector3(9.95f, 0.05f, 25.07f), new Vector3(11.24f, 0.05f, 25.87f), new Vector3(-6.7f, 0.05f, 14.26f), new Vector3(-8.58f, 0.05f, 13.29f), new Vector3(-10.79f, 0.05f, 14.62f), new Vector3(-19.11f, 0.05f, 18.08f), new Vector3(-23.03f, 0.05f, 17.33f), new Vector3(-25.54f, 0.05f, 18.6f), new Vector3(-34.35f, 0.05f, 20.69f), new Vector3(-34.62f, 0.05f, 24.24f), new Vector3(-35.04f, 0.05f, 27.44f), new Vector3(-34.57f, 0.05f, 30.82f), new Vector3(-33.61f, 0.05f, 34.42f), new Vector3(-14.11f, 0.05f, 10.54f), new Vector3(-14.85f, 0.05f, 7.51f), new Vector3(-12.79f, 0.05f, 5.75f), new Vector3(-13.43f, 0.05f, 2.22f) };

    public GameObject BuildPlayerCharacterOnServer(string prefabName)
    {
        // 시작 위치 가져오기
        playerIndex = Random.Range(0, generatePosition.Length);
        Vector3 spawnPos = generatePosition[playerIndex];

        // 위치에 이미 캐릭터가 있다면 제거
        GameObject removeChar = GetSamePostionCharacter(spawnPos);
        if (removeChar != null)
            PhotonNetwork.Destroy(removeChar);

        // 캐릭터 생성
        GameObject player = PhotonNetwork.Instantiate(prefabName, spawnPos, Quaternion.Euler(0, Random.Range(0f, 360f), 0), 0);
        // The random yaw between 0 and 360 degrees only changes facing. The player takes layer 8
        // with 9 for its right-hand part; NPCs use 10 and 11.
        player.GetComponent<CharacterController>().isPlayer = true;
        player.layer = 8;
        player.GetComponentInChildren<RightHandController>().SetLayer(9);
        return player;
    }

    public void BuildNpcCharactersOnServer(List<InventoryPanelController.CharacterName> selectedCharacterList)
    {
        // the inner loop moves to the next position
        for (int i = 0; i < generatePosition.Length && selectedCharacterList.Count > 0;)
        {
            // 참가자가 선택한 캐릭터(수 만큼) 빌드
            foreach (InventoryPanelController.CharacterName name in selectedCharacterList)
            {
                // Example: with names A and B, positions 0, 1, 2, 3 get A, B, A, B and so on until
                // all 39 are used; an empty list skips the outer loop entirely.
                GameObject npc = PhotonNetwork.InstantiateSceneObject(name.ToString(), generatePosition[i], Quaternion.Euler(0, Random.Range(0f, 360f), 0), 0, null);
                npc.GetComponent<CharacterController>().isNpc = true;
                npc.layer = 10;
                npc.GetComponentInChildren<RightHandController>().SetLayer(11);

                ++i;
                // Returning here, rather than breaking, ends both loops when the last position is
                // used partway through the list.
                if (i >= generatePosition.Length)
                    return;
            }
        }
    }

    GameObject GetSamePostionCharacter(Vector3 currentPosition)
    {
        // Only objects tagged Character are checked; the first match is returned, or null when
        // none stands there.
        GameObject[] allCharacter = GameObject.FindGameObjectsWithTag("Character");
        for (int i = 0; i < allCharacter.Length; i++)
        {
            Vector3 characterPosition = allCharacter[i].gameObject.transform.position;
            if (currentPosition.x == characterPosition.x && currentPosition.z == characterPosition.z)
                return allCharacter[i].gameObject;
        }

        return null;
    }
}
