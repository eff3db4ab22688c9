/*
 * Declares an empty component; attaching it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SendScreenButtons : MonoBehaviour
{
}
