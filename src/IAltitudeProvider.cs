/*
 * Supplies the ground height at a world position.
 */
using UnityEngine;

namespace TileMapSystemCamera
{
  public interface IAltitudeProvider
  {
    float GetAltitude(Vector3 position);
  }
}
