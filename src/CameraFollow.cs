/*
 * After each frame's updates, eases the camera toward the player's position scaled per axis plus
 * an offset, and unless the config locks rotation, eases its facing toward the player.
 */
using UnityEngine;
using DG.Tweening;

public class CameraFollow : MonoBehaviour {
    public GameObject player;
    public Vector3 offset;
    [Range(0, 100)]
    public float follow_easing;
    [Range(0, 100)]
    public float rotate_easing;
    public Vector3 factor = Vector3.one;

    public bool follow;


    [ContextMenu("ReadOffset")]
    private void ReadOffset() {
        this.offset = transform.position - player.transform.position;
    }

    private void LateUpdate() {
        if (!follow) {
            return;
        }

        var config = Economy.Api.global;

        float axisX = config.LOCK_CAMERA_ROTATION ? 0 : factor.x;


        var s = player.transform.position;
        // With rotation locked the x term is zeroed, so the camera settles at x = offset.x. Lerp
        // clamps t: easing 5 at 0.02 s closes 10% of the gap per frame.
        var dest = new Vector3(s.x * axisX, s.y * factor.y, s.z * factor.z) + offset;
        transform.position = Vector3.Lerp(transform.position, dest, follow_easing * Time.deltaTime);

        if (!config.LOCK_CAMERA_ROTATION) {
            var r1 = transform.localRotation;
            transform.LookAt(player.transform.position);
            var r2 = transform.localRotation;

            // LookAt only yields the target rotation, and the slerp replaces it in the same frame.
            transform.localRotation = Quaternion.Slerp(r1, r2, rotate_easing * Time.deltaTime);
        }
    }
}
