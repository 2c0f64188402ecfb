/*
 * Holds a single public flag telling whether this point is occupied.
 */
using UnityEngine;

public class TrayPointScript : MonoBehaviour
{
  public bool isOccupied;
}
