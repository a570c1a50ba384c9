/*
 * Holds one grid's id, an energy amount that starts at zero, and an initially empty map of storage
 * structures keyed by int.
 */
using System.Collections.Generic;

public class MicroGrid {
    public int id;
    public float newEnergy;
    public Dictionary<int, StructureClass> energyStorages;
    public MicroGrid(int ID) {
        id = ID;
        newEnergy = 0;
        energyStorages = new Dictionary<int, StructureClass>();
    }
}
