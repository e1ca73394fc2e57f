/*
 * Builds a rectilinear room outline from the BlueprintPoint coordinates passed to AddPoint while
 * the left button is held. Each wall is drawn as a stretched UI Image under linesParent. A new
 * press wipes the previous outline. Every accepted point must be level with the last one on one
 * axis and must not cross earlier walls. The outline closes when the stroke returns to its first
 * point, provided it encloses at least MIN_ROOM_AREA square meters. Coordinates are
 * anchored-position pixels, and GetRoomPoints converts them to meters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BluePrint
{
    public class LineDrawer : MonoBehaviour
    {
        public static LineDrawer instance;

        [SerializeField] private BlueprintMessageLogger messageLogger;
        [SerializeField] private Image linePrefab;
        [SerializeField] private RectTransform linesParent;

        /// <summary>
        /// Squared for area, so 2500 square pixels make one square meter.
        /// </summary>
        public const float PIXELS_PER_METER = 50f;
        private const float LINE_WIDTH = 6f;
        private const float MIN_ROOM_AREA = 4f;

        /// <summary>
        /// Corners and ends of the path in order; the closing wall back to the first point adds no
        /// entry.
        /// </summary>
        private readonly List<Vector2> _points = new List<Vector2>();
        private readonly List<Image> _lines = new List<Image>();
        /// <summary>
        /// True from the first point of a press until the left button is released.
        /// </summary>
        private bool _drawing;

        public bool IsClosed { get; private set; }

        private void Awake()
        {
            instance = this;
            BlueprintUI.OnDeleteAllPressed += Clear;
        }

        private void Update()
        {
            if (!Input.GetMouseButton(0)) _drawing = false;
        }

        public void AddPoint(BlueprintPoint point)
        {
            if (!Input.GetMouseButton(0)) return;
            Vector2 newPoint = point.coords;
            if (!_drawing)
            {
                // A fresh press discards the previous outline, even a closed one.
                Clear();
                _points.Add(newPoint);
                _drawing = true;
                return;
            }
            if (IsClosed) return;

            Vector2 last = _points[^1];
            if (newPoint == last) return;
            if (newPoint.x != last.x && newPoint.y != last.y)
            {
                messageLogger.Show(BlueprintMessage.DiagonalWall);
                return;
            }
            if (Crosses(last, newPoint))
            {
                messageLogger.Show(BlueprintMessage.CrossingWalls);
                return;
            }

            // Returning to the start closes the room if the absolute shoelace area divided by 50
            // squared is at least 4. For example, a 100 by 100 pixel square gives 10000 / 2500 = 4
            // and passes.
            if (newPoint == _points[0])
            {
                if (Mathf.Abs(SignedArea(_points)) / (PIXELS_PER_METER * PIXELS_PER_METER) < MIN_ROOM_AREA)
                {
                    messageLogger.Show(BlueprintMessage.RoomTooSmall);
                    return;
                }
                IsClosed = true;
            }
            else if (_points.Count > 1 && (_points[^2].x == newPoint.x || _points[^2].y == newPoint.y))
            {
                // A point in line with the last wall moves that wall's end instead of adding a
                // corner: (0,0),(50,0) followed by (100,0) stretches the same wall.
                _points[^1] = newPoint;
                SetLine(_lines[^1], _points[^2], newPoint);
                return;
            }
            else
            {
                _points.Add(newPoint);
            }

            // Draws the new wall from the previous last point; the closing wall is drawn here too.
            Image line = Instantiate(linePrefab, linesParent);
            line.gameObject.SetActive(true);
            SetLine(line, last, newPoint);
            _lines.Add(line);
        }

        public List<Vector2> GetRoomPoints()
        {
            var roomPoints = new List<Vector2>();
            for (int i = 0; i < _points.Count; i++)
            {
                Vector2 previous = _points[(i + _points.Count - 1) % _points.Count];
                Vector2 next = _points[(i + 1) % _points.Count];
                // Indices wrap, so the first and last points are neighbours. Points whose
                // neighbours share an x or a y sit mid-wall and are dropped. The rest are scaled
                // to meters, so (100,50) becomes (2,1).
                if (previous.x == next.x || previous.y == next.y) continue;
                roomPoints.Add(_points[i] / PIXELS_PER_METER);
            }
            return roomPoints;
        }

        public static float SignedArea(List<Vector2> points)
        {
            float area = 0;
            for (int i = 0; i < points.Count; i++)
            {
                Vector2 a = points[i], b = points[(i + 1) % points.Count];
                // Shoelace sum; its sign follows the winding, which is why the caller takes the
                // absolute value.
                area += a.x * b.y - b.x * a.y;
            }
            return area / 2f;
        }

        private bool Crosses(Vector2 start, Vector2 end)
        {
            for (int i = 0; i < _points.Count - 1; i++)
            {
                Vector2 a = _points[i], b = _points[i + 1];
                // Every wall is axis-aligned, so two walls touch exactly when their bounding boxes
                // overlap, which is when low is nowhere above high.
                Vector2 low = Vector2.Max(Vector2.Min(start, end), Vector2.Min(a, b));
                Vector2 high = Vector2.Min(Vector2.Max(start, end), Vector2.Max(a, b));
                if (low.x > high.x || low.y > high.y) continue;
                // Only two touches are allowed: the corner shared with the previous wall, and the
                // start of the first wall when closing. For example, with (0,0),(100,0),(100,100),
                // the step to (0,100) meets the wall (100,0)-(100,100) only at (100,100), which is
                // its own start, so it passes.
                if (low == high && (low == start && b == start || low == end && a == end)) continue;
                return true;
            }
            return false;
        }

        private static void SetLine(Image line, Vector2 start, Vector2 end)
        {
            line.rectTransform.anchoredPosition = (start + end) / 2f;
            Vector2 size = end - start;
            // LINE_WIDTH is added on both axes, so a 100 pixel horizontal wall becomes 106 by 6
            // and neighbouring walls overlap at corners.
            line.rectTransform.sizeDelta = new Vector2(Mathf.Abs(size.x) + LINE_WIDTH, Mathf.Abs(size.y) + LINE_WIDTH);
        }

        private void Clear()
        {
            _points.Clear();
            foreach (Image line in _lines) Destroy(line.gameObject);
            _lines.Clear();
            IsClosed = false;
        }

        private void OnDestroy()
        {
            BlueprintUI.OnDeleteAllPressed -= Clear;
        }
    }
}
