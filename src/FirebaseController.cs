/*
 * Wraps Firebase calls as Unity coroutines: each method starts an async database or auth task,
 * waits on it through WaitTask, then passes the result to a callback. Auth must finish first,
 * because the user methods read firebaseUser.UserId. Records live under users keyed by that ID and
 * are converted to and from User with JsonUtility.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Threading.Tasks;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Unity.Editor;

/// <summary>
/// Field names become the JSON keys of a stored record; keys missing from loaded JSON keep these
/// defaults, such as point 0 and currentCharacter -1.
/// </summary>
[System.Serializable]
public class User
{
    public string playerName;
    public List<InventoryPanelController.CharacterName> hasCharacters;
    public int point = 0;
    public int currentCharacter = -1;
    public int roomId = 0;
}

public class FirebaseController : MonoBehaviour {
    FirebaseUser firebaseUser;

    public void Start()
    {
        // Connection settings for running in the editor, applied once in Start.
        FirebaseApp.DefaultInstance.SetEditorDatabaseUrl("https://game-database.example/");
        FirebaseApp.DefaultInstance.SetEditorP12FileName("service-account.p12");
        FirebaseApp.DefaultInstance.SetEditorServiceAccountEmail("service-account@game-database.example");
        FirebaseApp.DefaultInstance.SetEditorP12Password("<P12_PASSWORD>");
    }

    // 점검 정보 불러오기
    public IEnumerator IsMaintenance(Action<bool> callback)
    {
        var mDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference;
        var task = mDatabaseRef.Child("maintenance").GetValueAsync();
        yield return WaitTask(task);

        // The callback gets true only when the stored maintenance value is 0; any other integer
        // gives false.
        int result = int.Parse(task.Result.Value.ToString());
        callback(result == 0);
    }

    // 버전 정보 불러오기
    public IEnumerator IsLatestVersion(Action<float> callback)
    {
        var mDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference;
        var task = mDatabaseRef.Child("version").GetValueAsync();
        yield return WaitTask(task);

        float fVersion = float.Parse(task.Result.Value.ToString());
        callback(fVersion);
    }

    // 유저의 고유 아이디 얻기
    public IEnumerator Auth()
    {
        var auth = FirebaseAuth.DefaultInstance;
        var task = auth.SignInAnonymouslyAsync();
        yield return WaitTask(task);
        // Kept for every later call that needs the user ID.
        firebaseUser = task.Result;
    }

    // 리타이어 유저 확인
    public IEnumerator ExistUser(Action<bool> callback)
    {
        var mDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference;
        var task = mDatabaseRef.Child("users").GetValueAsync();
        yield return WaitTask(task);

        DataSnapshot snapshot = task.Result;
        callback(snapshot.HasChild(firebaseUser.UserId));

    }

    // 유저 정보 불러오기
    public IEnumerator LoadUserInfo(Action<User> callback)
    {
        var mDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference;
        var task = mDatabaseRef.Child("users").Child(firebaseUser.UserId).GetValueAsync();
        yield return WaitTask(task);

        DataSnapshot snapshot = task.Result;
        User user= JsonUtility.FromJson<User>(snapshot.GetRawJsonValue());
        callback(user);
    }


    // 유저 닉네임 중복 확인
    public IEnumerator ExistPlayerName(string requestName, Action<bool> callback)
    {
        var mDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference;
        var task = mDatabaseRef.Child("users").GetValueAsync();
        yield return WaitTask(task);

        DataSnapshot snapshot = task.Result;
        IEnumerable<DataSnapshot> allUserSnapShot = snapshot.Children;

        bool result = false;
        // Linear scan over every stored user with an exact, case-sensitive name match; it stops at
        // the first hit.
        foreach (DataSnapshot s in allUserSnapShot)
        {
            User user = JsonUtility.FromJson<User>(s.GetRawJsonValue());
            if (requestName == user.playerName)
            {
                result = true;
                break;
            }
        }

        callback(result);
    }

    // 신규 유저 등록
    public IEnumerator SignUpNewUser(string playerName, Action callback)
    {
        var mDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference;
        // The shared PlayerInfo user is filled in place, so the local copy matches what is
        // written: 5000 points and one owned character.
        User user = FindObjectOfType<PlayerInfo>().user;
        user.playerName = playerName;
        user.point = 5000;
        user.hasCharacters = new List<InventoryPanelController.CharacterName>();
        user.hasCharacters.Add(InventoryPanelController.CharacterName.Ita);
        user.currentCharacter = 0;
        user.roomId = 0;
        string json = JsonUtility.ToJson(user);
        var task = mDatabaseRef.Child("users").Child(firebaseUser.UserId).SetRawJsonValueAsync(json);
        yield return WaitTask(task);

        callback();
    }

    public IEnumerator UpdateUser(User user, Action callback)
    {
        var mDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference;
        Task<DataSnapshot> task = mDatabaseRef.Child("users").GetValueAsync();
        yield return WaitTask(task);

        string json = JsonUtility.ToJson(user);
        // SetRawJsonValueAsync replaces the whole record for this user, so every User field is
        // written, not just changed ones.
        var setTask = mDatabaseRef.Child("users").Child(firebaseUser.UserId).SetRawJsonValueAsync(json);
        yield return WaitTask(setTask);

        callback();
    }

    IEnumerator WaitTask(Task task)
    {
        // Polls once per frame, and the yielding coroutine resumes only after this finishes. A
        // faulted task throws its exception here instead of returning, so callers do not go on to
        // read Result from it.
        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted)
        {
            throw task.Exception;
        }
    }
}
