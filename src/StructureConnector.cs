/*
 * Links physics triggers on a structure's connector child to its StructureClass. When a collider
 * tagged Connector enters, the flag named by connectorPosition is set on the owner and the other
 * structure's objectID is added through MakeConnection. On exit the flag is cleared and the
 * connection removed, which again triggers micro-grid recalculation and a sprite refresh.
 */
using UnityEngine;

public class StructureConnector : MonoBehaviour { 
	
	[ReadOnly]
	public StructureClass structureClass;
	public string connectorPosition;

	void Awake() {
		AssignStructureClass ();
	}
	
	/// <summary>
	/// Searches from the parent upward; it is also called on every trigger enter, so a missing
	/// owner is retried there.
	/// </summary>
	void AssignStructureClass() {
		if (structureClass == null) {
			structureClass = transform.parent.GetComponentInParent <StructureClass>();
			if (structureClass == null) {
				Debug.LogError ("Cannot Find SC");
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		AssignStructureClass ();
		// The other connector's structureClass supplies the ID, so that connector must have
		// resolved its owner too.
		if (other.tag == "Connector") {
			
			switch(connectorPosition) {
			case "rightUp":
				structureClass.rightUpC = true;
				break;
			case "rightDown":
				structureClass.rightDownC = true;
				break;
			case "leftUp":
				structureClass.leftUpC = true;
				break;
			case "leftDown":
				structureClass.leftDownC = true;
				break;
			case "upRight":
				structureClass.upRightC = true;
				break;
			case "upLeft":
				structureClass.upLeftC = true;
				break;
			case "downRight":
				structureClass.downRightC = true;
				break;
			case "downLeft":
				structureClass.downLeftC = true;
				break;
			case "right":
				structureClass.rightC = true;
				break;
			case "left":
				structureClass.leftC = true;
				break;
			case "up":
				structureClass.upC = true;
				break;
			case "down":
				structureClass.downC = true;
				break;
			default:
				Debug.LogError("not recognizing string");
				break;
			}
			// An unrecognised connectorPosition logs an error but still records the connection.
			structureClass.MakeConnection(
				other.gameObject.GetComponent<StructureConnector>().structureClass.objectID);
		}
	}
	
	void OnTriggerExit(Collider other) {
		// Exit does not retry the owner lookup and relies on the reference found earlier.
		if (other.tag == "Connector") {
			
			switch(connectorPosition) {
			case "rightUp":
				structureClass.rightUpC = false;
				break;
			case "rightDown":
				structureClass.rightDownC = false;
				break;
			case "leftUp":
				structureClass.leftUpC = false;
				break;
			case "leftDown":
				structureClass.leftDownC = false;
				break;
			case "upRight":
				structureClass.upRightC = false;
				break;
			case "upLeft":
				structureClass.upLeftC = false;
				break;
			case "downRight":
				structureClass.downRightC = false;
				break;
			case "downLeft":
				structureClass.downLeftC = false;
				break;
			case "right":
				structureClass.rightC = false;
				break;
			case "left":
				structureClass.leftC = false;
				break;
			case "up":
				structureClass.upC = false;
				break;
			case "down":
				structureClass.downC = false;
				break;
			default:
				Debug.LogError("not recognizing string");
				break;
			}
			structureClass.RemoveConnection (other.gameObject.GetComponent<StructureConnector>().structureClass.objectID);
		}
	}
}
