/*
 * Holds the push-notification (SNS) setup in the scene; the code calls nothing on it.
 */
using UnityEngine;

public class AWSSNSManager : MonoBehaviour {
}
