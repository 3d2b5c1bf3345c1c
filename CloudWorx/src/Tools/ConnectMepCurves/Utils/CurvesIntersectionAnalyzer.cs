/*
 * Finds a nearest pair of points, one on each of two curves, by projecting a point onto one curve
 * and then the other until it settles. ComputeClosestPoints runs that search twice, the second
 * time with the curves swapped, and keeps the closer pair. Both runs write the same two
 * properties. An exception is thrown instead when ArePipeParallel reports the curves parallel.
 */
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;
using System;

namespace CloudWorx.Tools.ConnectMepCurves.Utils
{
	internal sealed class CurvesIntersectionAnalyzer
	{
		/// <summary>
		/// Convergence tolerance for the projection loop.
		/// </summary>
		private const double _epsilon = 1e-7;
		private readonly Curve _firstCurve;
		private readonly Curve _secondCurve;

		/// <summary>
		/// Read after each run, it gives that run's distance.
		/// </summary>
		private double _distance => PointOnFirstCurve.DistanceTo(PointOnSecondCurve);

		public CurvesIntersectionAnalyzer(Curve firstCurve, Curve secondCurve)
		{
			_firstCurve = firstCurve;
			_secondCurve = secondCurve;
		}

		public XYZ PointOnFirstCurve { get; private set; }

		public XYZ PointOnSecondCurve { get; private set; }

		public void ComputeClosestPoints()
		{
			ComputeClosestPointsInternal(_firstCurve, _secondCurve);
			var firstPointOnFirstCurve = PointOnFirstCurve;
			var firstPointOnSecondCurve = PointOnSecondCurve;
			var firstDistance = _distance;

			// In this swapped run the properties lie on the opposite curves, hence the crossed
			// copy below; a tie keeps the first run's pair.
			ComputeClosestPointsInternal(_secondCurve, _firstCurve);
			if (_distance < firstDistance)
			{
				firstPointOnFirstCurve = PointOnSecondCurve;
				firstPointOnSecondCurve = PointOnFirstCurve;
			}

			PointOnFirstCurve = firstPointOnFirstCurve;
			PointOnSecondCurve = firstPointOnSecondCurve;
		}

		private void ComputeClosestPointsInternal(Curve firstCurve, Curve secondCurve)
		{
			// Checks the fields, not the parameters, so both runs agree.
			if (_firstCurve.ArePipeParallel(_secondCurve))
				throw new Exception(ResManager.GetString(Resources.CannotConnectParallelMepCurves));

			var distanceToStartPointOfSecondCurve = IntersectionResultWrapper.GetIntersectionResult(firstCurve, secondCurve.GetEndPoint(0));
			var distanceToEndPointOfSecondCurve = IntersectionResultWrapper.GetIntersectionResult(firstCurve, secondCurve.GetEndPoint(1));

			// The search starts from whichever end of the second curve projects nearer to the
			// first curve; e.g. first (0,0,0)-(10,0,0) and second (5,-1,2)-(5,3,2) give √5 against
			// √13, so it starts at (5,-1,2).
			if (CompareUtils.AreSameValue(distanceToStartPointOfSecondCurve.Distance, distanceToEndPointOfSecondCurve.Distance))
				ComputeCrossIntersection(firstCurve, secondCurve);

			else if (distanceToStartPointOfSecondCurve.Distance < distanceToEndPointOfSecondCurve.Distance)
				ComputeClosestPoints(secondCurve.GetEndPoint(0), firstCurve, secondCurve);

			else
				ComputeClosestPoints(secondCurve.GetEndPoint(1), firstCurve, secondCurve);
		}

		private void ComputeCrossIntersection(Curve firstCurve, Curve secondCurve)
		{
			if (_firstCurve.IsMepCurvePerpendicular(secondCurve))
				ComputePerpendicularCrossIntersection(firstCurve, secondCurve);

			else
				ComputeClosestPoints(secondCurve.GetEndPoint(0), firstCurve, secondCurve);
		}

		private void ComputePerpendicularCrossIntersection(Curve firstCurve, Curve secondCurve)
		{
			// One projection round, with no convergence loop.
			PointOnFirstCurve = IntersectionResultWrapper.GetPointOnCurve(firstCurve, secondCurve.GetEndPoint(0));
			PointOnSecondCurve = IntersectionResultWrapper.GetPointOnCurve(secondCurve, PointOnFirstCurve);
		}

		/// <summary>
		/// Each pass projects onto the first curve, then the second, then the first again, and
		/// stops when that last point moved at most _epsilon. In the example the points are
		/// (5,0,0), then (5,0,2), then (5,0,0) again, so the loop stops at distance 2.
		/// </summary>
		private void ComputeClosestPoints(XYZ poitnOnSecondCurve, Curve firstCurve, Curve secondCurve)
		{
			PointOnSecondCurve = poitnOnSecondCurve;
			while (true)
			{
				PointOnFirstCurve = IntersectionResultWrapper.GetPointOnCurve(firstCurve, PointOnSecondCurve);
				PointOnSecondCurve = IntersectionResultWrapper.GetPointOnCurve(secondCurve, PointOnFirstCurve);

				var closestPointOnFirstCurve = IntersectionResultWrapper.GetPointOnCurve(firstCurve, PointOnSecondCurve);
				if (PointOnFirstCurve.IsAlmostEqualTo(closestPointOnFirstCurve, _epsilon))
				{
					PointOnFirstCurve = closestPointOnFirstCurve;
					break;
				}

				PointOnFirstCurve = closestPointOnFirstCurve;
				PointOnSecondCurve = IntersectionResultWrapper.GetPointOnCurve(secondCurve, PointOnFirstCurve);
			}
		}

		/// <summary>
		/// Wraps Curve.Project, which gives the nearest point on the curve and its distance from
		/// the input point.
		/// </summary>
		private sealed class IntersectionResultWrapper
		{
			private IntersectionResultWrapper(Curve curve, XYZ point)
			{
				var curveProjectionResult = curve.Project(point);
				PointOnCurve = curveProjectionResult.XYZPoint;
				Distance = curveProjectionResult.Distance;
			}

			public XYZ PointOnCurve { get; }

			public double Distance { get; }

			public static IntersectionResultWrapper GetIntersectionResult(Curve curve, XYZ point) => new IntersectionResultWrapper(curve, point);

			public static XYZ GetPointOnCurve(Curve curve, XYZ point) => new IntersectionResultWrapper(curve, point).PointOnCurve;
		}
	}
}
