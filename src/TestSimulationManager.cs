/*
 * Holds a game controller, two dropdowns, a timer label, a start time and drop coordinates, with Y
 * fixed to Utils.ENEMY_Y_POSITION.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TestSimulationManager : MonoBehaviour
{
	public GameController gameController;
	public Dropdown typeDropdown;
	public Dropdown numberDropdown;
	public Text timerText;
	public float dropX = 4;
	private float dropY = Utils.ENEMY_Y_POSITION;
	public float dropZ = 5;
	private DateTime startTime;
}
