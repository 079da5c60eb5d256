/*
 * Makes an object follow a target ball by position only. The offset to the ball is captured once
 * in Awake and reapplied each Update, together with giantOffset, which other code sets. The
 * object's rotation is never touched.
 */
using System;
using UnityEngine;
using MIRAVIK;

namespace MIRAVIK
{
    public class RideOnBall : MonoBehaviour
    {
        [SerializeField]
        Transform TargetBall;
        [NonSerialized]
        public Vector3 fixedPos = Vector3.zero;
        [NonSerialized]
        public Vector3 giantOffset = Vector3.zero;

        // Use this for initialization
        void Awake()
        {
            if (TargetBall != null)
            {
                fixedPos = this.transform.position - TargetBall.transform.position;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (TargetBall != null)
            {
                this.transform.position = TargetBall.transform.position + fixedPos + giantOffset;
            }
        }
    }
}
