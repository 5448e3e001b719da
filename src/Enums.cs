//=============================================================================
// Enums.cs - any enum types used in the game
//============================================================================= 

using System;

namespace bounty1
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Deactivated
    }   
    /// <summary>
    /// Chooses whether a button fires on mouse press or on release.
    /// </summary>
    public enum ButtonAction
    {
        button0, // registers on mouse down
        button1, // registers on mouse up
    }
    /// <summary>
    /// Explicit values 0 to 8 run row by row across horizontal and then vertical position, so
    /// arithmetic on them depends on this order.
    /// </summary>
    public enum TextAlign
    {
        leftTop = 0,
        leftCenter = 1,
        leftBottom = 2,
        centerTop = 3,
        centerCenter = 4,
        centerBottom = 5,
        rightTop = 6,
        rightCenter = 7,
        rightBottom = 8
    }
    public enum Fonts
    {
        Default,
        thin,
        bold,
        petme
    }
    /// <summary>
    /// Powers of two let the directions be combined as a bitmask, for example north | east = 3.
    /// </summary>
    [Flags]
    public enum Cardinal
    {
        north = 1,
        east = 2,
        west = 4,
        south = 8
    }
    /// <summary>
    /// Plain sequential values, not flags; nine positions including the centre.
    /// </summary>
    public enum Cardinal9
    {
        north,
        east,
        west,
        south,
        northwest,
        northeast,
        southwest,
        southeast,
        central
    }
    public enum ControlType
    {
        mouse,

        joystick1,
        joystick2,
        joystick3,
        joystick4,
        joystick5,
        joystick6,
        joystick7,
        joystick8
    }
    /// <summary>
    /// Names of tunable game parameters. Some comment pairs describe each other's values crosswise,
    /// so check how the values are used rather than trusting the comments.
    /// </summary>
    public enum Parm
    {
        modname,
        capturetime_unsupplied, // how long it takes to raise health to zero - supplied minus enemy particles
        capturetime_supplied, // how long it takes enemy particles to raise health to zero - unsupplied minus friendly supply particles
        gridsize,
        warp_energycost,
        warp_moralecost,
        buildRadius, // radius in gridsizes in which players can build
        fleet_rupeecost, // cost of building a retinue
        shipyard_energycost, // cost in energy to construct the shipyard
        railgun_energycost, // cost of building the railgun
        fleet_movespeed_min,
        fleet_movespeed_max,
        fleet_fleetsizescalar,
        fleet_combatspeed,
        relay_diameter, // how large the radius is to block shipyard/railgun construction
        supply_rupeecost, // cost of building a supply station
        planet_rupeeIncome, // how much cash is put into your wallet each turn, each planet owned
        catbirdreal_energycost, // how much energy it takes to build a catbird in build mode
        catbird_energy_maintcost // how much energy each catbird costs at the end of the turn
    }
}
