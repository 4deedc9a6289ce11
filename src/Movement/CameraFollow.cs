using UnityEngine;

namespace Movement
{
    public class CameraFollow : MonoBehaviour
    {
        [SerializeField]
        private float smoothSpeed = 0.125f;
        private Transform _target = null;

        /// <summary>
        /// SmoothDamp keeps its state in this velocity between calls.
        /// </summary>
        private Vector3 _velocity = Vector3.zero;

        public void SetTarget(Transform target)
        {
            this._target = target;
        }

        void FixedUpdate()
        {
            if (_target is null) return;

            var desiredPosition = _target.position;

            Vector3 smoothedPosition = Vector3.SmoothDamp(transform.position, desiredPosition, ref _velocity, smoothSpeed);
            transform.position = smoothedPosition;
        }
    }
}
