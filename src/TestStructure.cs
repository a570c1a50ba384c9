/*
 * Declares a subclass that adds nothing to StructureClass.
 */
using UnityEngine;

public class TestStructure : StructureClass {
}
