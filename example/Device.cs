// One phone: builds the scene, runs its frames, takes the player's taps and prints its screen.
using System;
using System.Globalization;
using System.Linq;
using Cloud;
using GoogleMobileAds;
using MoreMountains.Tools;
using Stubs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Device : IDevice
{
    public bool Closed => Phone.Closed;

    public void Start(string name, string folder, Services cloud, Action<string> print)
    {
        Phone.Name = name;
        Phone.Folder = folder;
        Phone.Cloud = cloud;
        Phone.Print = print;
        UnityEngine.Random.generator = new System.Random(name.Sum(c => c));
        Scene.Build();
        Runtime.Loaded();
    }

    public void Receive()
    {
        PhotonNetwork.Service();
    }

    public void Frame()
    {
        Runtime.Frame();
    }

    public void Do(string[] w)
    {
        switch (w[0])
        {
            case "click":
                Click(string.Join(" ", w.Skip(1)));
                break;
            case "type":
                InputField field = Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.name == w[1]);
                if (field != null)
                {
                    field.text = string.Join(" ", w.Skip(2));
                }
                break;
            case "stick":
                MMTouchJoystick stick = Object.FindObjectOfType<MMTouchJoystick>();
                var at = new Vector2(Number(w[1]), Number(w[2]));
                if (at.x == 0 && at.y == 0)
                {
                    stick?.OnEndDrag(null);
                }
                else
                {
                    stick?.Hold(at);
                }
                break;
            case "drag":
                Input.Touch(true, Number(w[1]), Number(w[2]));
                foreach (IDragHandler panel in Object.FindObjectsOfType<Component>().OfType<IDragHandler>())
                {
                    Runtime.Run(() => panel.OnDrag(new PointerEventData()));
                }
                Input.Touch(false, 0, 0);
                break;
            case "screen":
                Screen();
                break;
            case "watch":
                Runtime.Run(AdScreen.Watch);
                break;
            case "skip":
                Runtime.Run(AdScreen.Skip);
                break;
            case "offline":
            case "online":
                Phone.Online = w[0] == "online";
                break;
            case "quit":
                Application.Quit();
                break;
        }
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    // a tap reaches an active, interactable button that no panel drawn over it covers
    static void Click(string name)
    {
        Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name && b.interactable && !Covered(b.transform));
        if (button == null)
        {
            Phone.Say("no button " + name);
            return;
        }
        Runtime.Run(button.onClick.Invoke);
    }

    static bool Covered(Transform t)
    {
        for (; t.parent != null; t = t.parent)
        {
            for (int i = t.parent.childCount - 1; t.parent.GetChild(i) != t; i--)
            {
                GameObject over = t.parent.GetChild(i).gameObject;
                if (over.activeSelf && over.GetComponent<Image>() != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    static void Screen()
    {
        foreach (Transform t in GameObject.Find("Canvas").GetComponentsInChildren<Transform>().Where(t => t.gameObject.activeInHierarchy))
        {
            // what is inside a button shows with it
            if (t.parent?.GetComponentInParent<Button>() != null)
            {
                continue;
            }
            if (t.GetComponent<Button>() is Button button)
            {
                Phone.Say($"  button {t.name}: {button.GetComponentInChildren<Text>()?.text}{(button.interactable ? "" : " (not interactable)")}");
            }
            else if (t.GetComponent<Text>() is Text text && text.text != "")
            {
                Phone.Say($"  text {t.name}: {text.text}");
            }
            else if (t.GetComponent<InputField>() is InputField input)
            {
                Phone.Say($"  input {t.name}: {input.text}");
            }
            else if (t.GetComponent<Image>()?.sprite is Sprite sprite)
            {
                Phone.Say($"  image {t.name}: {sprite.name}");
            }
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Character"))
        {
            var character = go.GetComponent<CharacterController>();
            Canvas tag = character.playerName;
            string shown = tag.gameObject.activeSelf ? " tag " + tag.GetComponent<Text>().text : "";
            string followed = go == MainCameraController.target ? " followed" : "";
            Phone.Say($"  character {go.name} at {go.transform.position} facing {go.transform.rotation.eulerAngles.y:F0} {go.GetComponent<Animator>().Clip}{shown}{followed}");
        }
        foreach (MonoBehaviour scenery in Object.FindObjectsOfType<MonoBehaviour>().Where(s => s is CloudController || s is WindmillController || s is Rotate))
        {
            float turned = 2 * MathF.Acos(Math.Min(1, Math.Abs(scenery.transform.localRotation.w))) * Mathf.Rad2Deg;
            Phone.Say($"  scenery {scenery.name} at {scenery.transform.position} turned {turned:F0}");
        }
        Transform camera = Camera.main.transform;
        Phone.Say($"  camera at {camera.position} facing {camera.rotation.eulerAngles}");
        if (AdScreen.Showing)
        {
            Phone.Say("  ad showing");
        }
    }
}
