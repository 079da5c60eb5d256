/*
 * Fits a natural cubic spline through a sequence of points, solving each axis separately and
 * treating consecutive points as one parameter unit apart, then evaluates it by a normalized t.
 * Initialize must receive at least two points before Execute is called. Each segment i is a + b·s
 * + c·s² + d·s³ with s running from 0 to 1.
 */
using UnityEngine;

namespace DRATERIA
{
	public class SplineCalculator
	{
		private class Param
		{
			public float[] a_;
			public float[] b_;
			public float[] c_;
			public float[] d_;

			public Param()
			{
			}

			public void Initialize(int num)
			{
				if (num == 0) return;

				a_ = new float[num + 1];
				b_ = new float[num + 1];
				c_ = new float[num + 1];
				d_ = new float[num + 1];
			}

		}

		private Param paramX_;
		private Param paramY_;
		private Param paramZ_;

		public SplineCalculator()
		{
			Num = 0;

			paramX_ = new Param();
			paramY_ = new Param();
			paramZ_ = new Param();
		}

		public int Num { get; private set; }

		public void Initialize(GameObject[] gameObjects)
		{
			Vector3[] positions = new Vector3[gameObjects.Length];
			for (int i = 0; i < positions.Length; i++)
			{
				positions[i] = gameObjects[i].transform.position;
			}

			Initialize(positions);
		}

		public void Initialize(Vector3[] positions)
		{
			Num = positions.Length - 1;
			if (Num < 1) return;

			paramX_.Initialize(Num);
			paramY_.Initialize(Num);
			paramZ_.Initialize(Num);

			InitializeParam(positions);
		}

		private void InitializeParam(Vector3[] positions)
		{
			float d1, d2, d3;
			float[] h1 = new float[paramX_.a_.Length];
			float[] h2 = new float[paramY_.a_.Length];
			float[] h3 = new float[paramZ_.a_.Length];
			int i;

			for (i = 0; i <= Num; i++)
			{
				paramX_.a_[i] = positions[i].x;
				paramY_.a_[i] = positions[i].y;
				paramZ_.a_[i] = positions[i].z;
			}

			// Zero end terms give the natural boundary condition of no curvature at the first and
			// last points.
			paramX_.c_[0] = paramX_.c_[Num] = 0f;
			paramY_.c_[0] = paramY_.c_[Num] = 0f;
			paramZ_.c_[0] = paramZ_.c_[Num] = 0f;

			// Right-hand side of c[i-1] + 4c[i] + c[i+1] = 3(a[i-1] - 2a[i] + a[i+1]), the
			// tridiagonal system for the interior points.
			for (i = 1; i < Num; i++)
			{
				paramX_.c_[i] = 3f * (paramX_.a_[i - 1] - 2f * paramX_.a_[i] + paramX_.a_[i + 1]);
				paramY_.c_[i] = 3f * (paramY_.a_[i - 1] - 2f * paramY_.a_[i] + paramY_.a_[i + 1]);
				paramZ_.c_[i] = 3f * (paramZ_.a_[i - 1] - 2f * paramZ_.a_[i] + paramZ_.a_[i + 1]);
			}

			h1[0] = 0; h2[0] = 0; h3[0] = 0;
			// Forward elimination of the Thomas algorithm; h keeps 1/d for the back substitution
			// that follows.
			for (i = 1; i < Num; i++)
			{
				d1 = 4f - h1[i - 1];
				d2 = 4f - h2[i - 1];
				d3 = 4f - h3[i - 1];

				paramX_.c_[i] = (paramX_.c_[i] - paramX_.c_[i - 1]) / d1;
				paramY_.c_[i] = (paramY_.c_[i] - paramY_.c_[i - 1]) / d2;
				paramZ_.c_[i] = (paramZ_.c_[i] - paramZ_.c_[i - 1]) / d3;

				h1[i] = 1f / d1;
				h2[i] = 1f / d2;
				h3[i] = 1f / d3;
			}

			for (i = Num - 1; 0 < i; i--)
			{
				paramX_.c_[i] = paramX_.c_[i] - paramX_.c_[i + 1] * h1[i];
				paramY_.c_[i] = paramY_.c_[i] - paramY_.c_[i + 1] * h2[i];
				paramZ_.c_[i] = paramZ_.c_[i] - paramZ_.c_[i + 1] * h3[i];
			}

			paramX_.b_[Num] = paramX_.d_[Num] = 0f;
			paramY_.b_[Num] = paramY_.d_[Num] = 0f;
			paramZ_.b_[Num] = paramZ_.d_[Num] = 0f;

			// d comes from c changing linearly across a segment, and b from the segment ending at
			// a[i+1] when s is 1. For x values 0, 1, 0 this gives c[1] = -1.5, b[0] = 1.5, d[0] =
			// -0.5 and b[1] = 0.
			for (i = 0; i < Num; i++)
			{
				paramX_.d_[i] = (paramX_.c_[i + 1] - paramX_.c_[i]) / 3f;
				paramY_.d_[i] = (paramY_.c_[i + 1] - paramY_.c_[i]) / 3f;
				paramZ_.d_[i] = (paramZ_.c_[i + 1] - paramZ_.c_[i]) / 3f;

				paramX_.b_[i] = paramX_.a_[i + 1] - paramX_.a_[i] - paramX_.c_[i] - paramX_.d_[i];
				paramY_.b_[i] = paramY_.a_[i + 1] - paramY_.a_[i] - paramY_.c_[i] - paramY_.d_[i];
				paramZ_.b_[i] = paramZ_.a_[i + 1] - paramZ_.a_[i] - paramZ_.c_[i] - paramZ_.d_[i];
			}

		}

		public void Execute(float t, ref Vector3 position)
		{
			// With five points (Num 4), t 0.6 becomes 2.4, giving segment 2 and s 0.4. A t of 1 is
			// clamped to segment 3 with s 1, which gives the last point.
			t *= Num;
			int segment = (int)Mathf.Floor(t);
			if (segment < 0)
			{
				segment = 0;
			}
			else if (segment >= Num)
			{
				segment = Num - 1;
			}
			float s = t - segment;

			position.x = paramX_.a_[segment] + (paramX_.b_[segment] + (paramX_.c_[segment] + paramX_.d_[segment] * s) * s) * s;
			position.y = paramY_.a_[segment] + (paramY_.b_[segment] + (paramY_.c_[segment] + paramY_.d_[segment] * s) * s) * s;
			position.z = paramZ_.a_[segment] + (paramZ_.b_[segment] + (paramZ_.c_[segment] + paramZ_.d_[segment] * s) * s) * s;
		}

	}
}
