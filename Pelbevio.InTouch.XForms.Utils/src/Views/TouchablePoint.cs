/*
 * Models a draggable point that can be built from other points, forming a graph. A composite holds
 * its components in Children, and each component lists the composites built from it in Masses.
 * ProcessTouchEvent tracks one touch id per point: a press inside the enlarged hit area starts a
 * drag. Each matching move shifts the point, shifts every descendant by the same delta, and
 * recomputes the centers of the composites above. A composite's center comes from its children
 * through CalculateCenter, so moving a component moves the masses built on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.XForms.Utils.Effects.Touch;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using SkiaSharp;

namespace Pelbevio.InTouch.XForms.Utils.Views
{
    public class TouchablePoint
    {
        private long touchId;

        private SKPoint previousPoint;
        private SKPoint lastDiff;

        public TouchablePoint(TouchPointConfiguration config, SKPoint center)
        {
            Init(config, center);
        }

        public TouchablePoint(TouchPointConfiguration config, params TouchablePoint[] touchablePoints) : this(config, touchablePoints.ToList()) {}

        /// <summary>
        /// Registers each given point as a child and this point as one of its masses, then takes
        /// the center of those children as this point's own center.
        /// </summary>
        public TouchablePoint(TouchPointConfiguration config, IEnumerable<TouchablePoint> touchablePoints)
        {
            List<TouchablePoint> tpl = touchablePoints.ToList();
            foreach (TouchablePoint t in tpl)
            {
                if (!Children.Contains(t))
                    Children.Add(t);

                if (t != this)
                {
                    if (!t.Masses.Contains(this))
                        t.Masses.Add(this);
                }
            }
            Init(config, tpl.Select(t => t.Center).CalculateCenter());
        }

        protected HashSet<TouchablePoint> Children { get; } = new HashSet<TouchablePoint>();

        protected HashSet<TouchablePoint> Masses { get; } = new HashSet<TouchablePoint>();

        public SKPoint Center { get; set; }

        public bool IsBeingDragged { get; private set; }

        protected TouchPointConfiguration Config { get; set; }

        protected SKPaint FillPaint { get; set; }

        protected SKPaint StrokePaint { get; set; }

        /// <summary>
        /// Returns true when the event belongs to this point's drag. Touches with another id are
        /// ignored while a drag runs.
        /// </summary>
        public bool ProcessTouchEvent(long id, TouchActionType type, SKPoint location)
        {
            bool isInContact = false;
            switch (type)
            {
                case TouchActionType.Pressed:
                    if (!IsBeingDragged && IsPointInCircle(location))
                    {
                        IsBeingDragged = true;
                        isInContact = true;

                        touchId = id;
                        previousPoint = location;
                    }
                    break;

                case TouchActionType.Moved:
                    isInContact = Move(id, location);
                    break;

                case TouchActionType.Released:
                    // The release position is applied as a final move before the drag ends,
                    // whereas a cancel ends the drag without moving.
                    isInContact = Move(id, location);
                    IsBeingDragged = false;
                    break;

                case TouchActionType.Cancelled:
                    isInContact = IsBeingDragged;
                    IsBeingDragged = false;
                    break;
            }

            return isInContact;
        }

        /// <summary>
        /// Recenters the composites above this point, then shifts every descendant at any depth by
        /// diff and recenters the composites above each of them.
        /// </summary>
        public void RefreshPois(SKPoint diff)
        {
            RefreshMasses();

            HashSet<TouchablePoint> allChildren = GetAllChildren();
            foreach (TouchablePoint t in allChildren)
            {
                t.Center += diff;
                t.RefreshMasses();
            }
        }

        public void RefreshMasses()
        {
            HashSet<TouchablePoint> allMasses = GetAllMasses();
            foreach (TouchablePoint m in allMasses)
            {
                m.Center = m.Children.Select(t => t.Center).CalculateCenter();
            }
        }

        /// <summary>
        /// Steps Center back by the last drag delta, then passes lastDiff, after the Scale call
        /// with (-1, -1), to RefreshPois for the descendants and masses.
        /// </summary>
        public void UndoLastMove()
        {
            Center -= lastDiff;
            lastDiff.Scale(new SKPoint(-1, -1));
            RefreshPois(lastDiff);
        }

        private void Init(TouchPointConfiguration config, SKPoint center)
        {
            Config = config;
            Center = center;

            FillPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = Config.FillColor,
                    };

            StrokePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        StrokeWidth = Config.StrokeWidth,
                        Color = Config.StrokeColor,
                        IsAntialias = true
                    };
        }

        /// <summary>
        /// Collects children transitively; the set drops repeats where points are shared.
        /// </summary>
        private HashSet<TouchablePoint> GetAllChildren()
        {
            HashSet<TouchablePoint> allChildren = new HashSet<TouchablePoint>(Children);
            if (allChildren.Any())
            {
                foreach (TouchablePoint child in Children)
                {
                    allChildren.UnionWith(child.GetAllChildren());
                }
            }

            return allChildren;
        }

        private HashSet<TouchablePoint> GetAllMasses()
        {
            HashSet<TouchablePoint> allMasses = new HashSet<TouchablePoint>(Masses);
            if (allMasses.Any())
            {
                foreach (TouchablePoint mass in Masses)
                {
                    allMasses.UnionWith(mass.GetAllMasses());
                }
            }

            return allMasses;
        }

        private bool Move(long id, SKPoint location)
        {
            if (IsBeingDragged && touchId == id)
            {
                lastDiff = location - previousPoint;
                Center += lastDiff;
                previousPoint = location;
                
                RefreshPois(lastDiff);

                return true;
            }

            return false;
        }

        private bool IsPointInCircle(SKPoint pt)
        {
            double squareRadius = Math.Pow(Config.Radius, 2);
            // Small radii get a larger hit area, because the squared distance is compared with
            // testedRadius times the squared radius. Example: Radius 10 gives 20 * 1.7^-0.7 ≈
            // 13.8, so a touch counts within about 37 units. From a radius of about 81 upward the
            // factor is clamped to 1 and the hit area equals the circle.
            double testedRadius = Math.Max(1, 20 * (Math.Pow(1.7, -0.07 * Config.Radius)));

            return Math.Pow(pt.X - Center.X, 2) + Math.Pow(pt.Y - Center.Y, 2) < testedRadius * squareRadius;
        }
    }
}
