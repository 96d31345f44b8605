/*
 * Computes how far below the surface a vehicle in a tunnel cell should be drawn, together with the
 * matching depth fraction. The fraction follows the tunnel axis, x for subID 0 and z for subID 1.
 * It depends on whether the neighbours along that axis are also tunnels, of either kind. The
 * vehicle slopes down from an open end and stays fully down where the tunnel continues on both
 * sides.
 */
using UnityEngine;

public class VehicleTunnelBridgeHelper {

    public static bool isTunnel(MapCell cell)
    {
        return cell.buildingID == BuildingType.RailTunnel || cell.buildingID == BuildingType.RoadTunnel;
    }

    public const float TunnelDepth = -0.5f;

    public static float GetHeight(MapCell currentCell, Vector3 worldPosition, out float percentage)
    {
        // work out whether or not the vehicle needs to go into the ground or not
        percentage = 0;
        // A null cell or a non-tunnel cell gives height 0 and fraction 0; an unknown subID logs an
        // error and also gives 0.
        if(currentCell == null)
        {
            Debug.LogError("VehicleTunnelBridgeHelper.GetHeight(): Cell is null");
            return 0;
        }
        // Cell-local position, in which the cell spans 0 to 1 on x and z.
        Vector3 localPos = currentCell.transformMatrix.inverse.MultiplyPoint3x4(worldPosition);
        float vehicleHeight = 0;
        if(!isTunnel(currentCell))
        {
            vehicleHeight = 0;
        }
        else if(currentCell.buildingSubID == 0) // horizontal,
        {
            bool haveTunnelWest = currentCell.w != null && isTunnel(currentCell.w);
            bool haveTunnelEast = currentCell.e != null && isTunnel(currentCell.e);

            if (haveTunnelWest && haveTunnelEast)
            {
                percentage = 1;
                vehicleHeight = TunnelDepth;
            }
            else
            {
                // Doubling makes the slope reach full depth at the cell middle. Example with a
                // tunnel only to the east: x 0.25 gives fraction 0.5 and height −0.25, and x of
                // 0.5 or more gives full depth −0.5. With no tunnel neighbour, the fraction peaks
                // at the middle and is 0 at both edges.
                percentage = localPos.x / 1.0f;
                if (haveTunnelWest && !haveTunnelEast)
                {
                    percentage = 1 - percentage;
                }
                else if (!haveTunnelWest && !haveTunnelEast)
                {
                    if (percentage > 0.5f)
                    {
                        percentage = 1 - percentage;
                    }
                }
                percentage = percentage * 2;

                percentage = Mathf.Clamp(percentage, 0.0f, 1.0f);
                vehicleHeight = TunnelDepth * percentage;
            }
        }
        else if (currentCell.buildingSubID == 1) // vertical
        {
            bool haveTunnelSouth = currentCell.s != null && isTunnel(currentCell.s);
            bool haveTunnelNorth = currentCell.n != null && isTunnel(currentCell.n);

            if (haveTunnelSouth && haveTunnelNorth)
            {
                percentage = 1;
                vehicleHeight = TunnelDepth;
            }
            else
            {
                percentage = localPos.z / 1.0f;
                if (haveTunnelSouth && !haveTunnelNorth)
                {
                    percentage = 1 - percentage;
                }
                else if (!haveTunnelSouth && !haveTunnelNorth)
                {
                    if (percentage > 0.5f)
                    {
                        percentage = 1 - percentage;
                    }
                }
                percentage = percentage * 2;

                percentage = Mathf.Clamp(percentage, 0.0f, 1.0f);
                vehicleHeight = TunnelDepth * percentage;
            }

        } else {
            Debug.LogError("VehicleTunnelBridgeHelper.GetHeight(): Tunnel is not horizontal or vertical");
        }
        return vehicleHeight;
    }
}
