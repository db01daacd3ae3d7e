/*
 * Holds one shop entry's character and point price, set in the inspector, with the label and
 * button that InventoryPanelController reads and rewires.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterViewController : MonoBehaviour
{

    [SerializeField] private InventoryPanelController.CharacterName name;
    [SerializeField] private int price;

    public InventoryPanelController.CharacterName Name
    {
        get => name;
        set => name = value;
    }

    public int Price
    {
        get => price;
        set => price = value;
    }

    [SerializeField]public Text nameText;
    [SerializeField] public Button selectButton;
    
}
