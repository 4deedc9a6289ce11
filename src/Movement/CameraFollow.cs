/*
 * Each physics step eases the attached object toward the transform given to SetTarget with
 * SmoothDamp, with smoothSpeed roughly the catch-up time. Without a target it stays still.
 */
using UnityEngine;

namespace Movement
{
    public class CameraFollow : MonoBehaviour
    {
        [SerializeField]
        private float smoothSpeed = 0.125f;
        private Transform _target = null;

        private Vector3 _velocity = Vector3.zero;

        public void SetTarget(Transform target)
        {
            _target = target;
        }

        void FixedUpdate()
        {
            if (_target is null) return;

            transform.position = Vector3.SmoothDamp(transform.position, _target.position, ref _velocity, smoothSpeed);
        }
    }
}
