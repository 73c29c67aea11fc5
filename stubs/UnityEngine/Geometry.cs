// Stands in for UnityEngine.Rect, Bounds and Ray.
using System;

namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Bounds
    {
        Vector3 mCenter;
        Vector3 mExtents;

        public Bounds(Vector3 center, Vector3 size)
        {
            mCenter = center;
            mExtents = size * 0.5f;
        }

        public Vector3 center
        {
            get { return mCenter; }
            set { mCenter = value; }
        }

        public Vector3 size
        {
            get { return mExtents * 2f; }
            set { mExtents = value * 0.5f; }
        }

        public Vector3 extents
        {
            get { return mExtents; }
            set { mExtents = value; }
        }

        public Vector3 min
        {
            get { return mCenter - mExtents; }
            set { SetMinMax(value, max); }
        }

        public Vector3 max
        {
            get { return mCenter + mExtents; }
            set { SetMinMax(min, value); }
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            mExtents = (max - min) * 0.5f;
            mCenter = min + mExtents;
        }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public float SqrDistance(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            Vector3 d = new Vector3(Math.Max(0f, Math.Max(lo.x - point.x, point.x - hi.x)), Math.Max(0f, Math.Max(lo.y - point.y, point.y - hi.y)), Math.Max(0f, Math.Max(lo.z - point.z, point.z - hi.z)));
            return d.sqrMagnitude;
        }

        public bool IntersectRay(Ray ray, out float distance)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector3 lo = min, hi = max, o = ray.origin, dir = ray.direction;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1E-08f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            distance = tMin < 0f ? 0f : tMin;
            return tMax >= Math.Max(tMin, 0f);
        }

        public bool Intersects(Bounds other)
        {
            Vector3 lo = min, hi = max, olo = other.min, ohi = other.max;
            return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
        }

        public override string ToString()
        {
            return "Center: " + mCenter + ", Extents: " + mExtents;
        }
    }

    public struct Ray
    {
        Vector3 mOrigin;
        Vector3 mDirection;

        public Vector3 origin
        {
            get { return mOrigin; }
            set { mOrigin = value; }
        }

        public Vector3 direction
        {
            get { return mDirection; }
            set { mDirection = value.normalized; }
        }
    }
}
