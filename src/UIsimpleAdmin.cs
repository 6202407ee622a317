/*
 * Gives spawned number labels a TextMeshPro field whose text other code can set.
 */
using UnityEngine;
using TMPro;

public class UIsimpleAdmin : MonoBehaviour
{
    public TextMeshProUGUI myText;
}
