/*
 * Declares the route callback types and the RouteErrors code enum.
 */
using System;
using System.Runtime.CompilerServices;

namespace SimpleSignals.Interlocking
{
    public delegate void RouteCalled(Route route);

    /// <summary>
    /// Each member has an explicit value from 20000 to 20015, so reordering the members does not
    /// change any number, and a new code needs its own unused value. RouteErrors.RouteSet is a
    /// separate name from the RouteSet delegate below.
    /// </summary>
    public enum RouteErrors
    {
        RouteDefault=20000,
        RouteNotFound=20001,
        RouteCannotThrowSwitchInRoute = 20002,
        RouteCannotThrowFlank = 20003,
        RouteOppositeRouteSet = 20004,
        RouteBlockDirectionIsWrong = 20005,
        RouteOppositeSignalIsProceed = 20006,
        RouteNoSuperRouteFound = 20007,
        RouteTrackInSuperRouteOccupied = 20008,
        RouteDangerLabelFoundInSuperRoute = 20009,
        RouteSet = 20010,
        RouteNotFleetable = 20011,
        RouteMustBeROSToWrongLine = 20012,
        RouteMustBeROS = 20013,
        RouteCanBeOnlyNormalInSuperRoute = 20014,
        RouteCooperationProblem = 20015
    }

    public delegate void RouteMessage(String message);

    public delegate void RouteRevoked(Route route);

    public delegate void RouteSet(Route route);
}
