/*
 * Gets the ground height by raycasting down from 10000 units above the position.
 */
namespace TileMapSystemCamera
{
  using UnityEngine;
  
  public class RaycastAltitudeProvider : IAltitudeProvider 
  {
    public float GetAltitude(Vector3 position)
    {
      Physics.Raycast(position + new Vector3(0, 10000, 0), Vector3.down, out var hit);
      return hit.point.y;
    }
  }
}
