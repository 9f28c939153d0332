/*
 * Runs a turn-based fight between the player and a robot inside a Control that reads fight actions
 * only while it is visible. Each key press goes to MakeFightMove, which takes the robot's next
 * move from a fixed repeating pattern, settles the round, adjusts the two health counters and
 * plays a sound. UpdateBoxes then rewrites the outcome, health and key labels from these shared
 * fields. When the robot's health drops to zero, PlayerWinsFight shows a coded sector for the
 * pirate station and unfreezes the station player. When the player's health drops to zero, a crawl
 * screen loads the default map.
 */
using Godot;
using System;

public partial class RobotFightUi : Control
{
    private int YourHealth = 6;
    private int RobotHealth = 9;

    private bool Dishonor;

    enum Moves { Invalid, Uppercut, Feint, Jab, Laser }
    enum Outcome { You_win, Robot_wins, Nobody_wins }
    private Moves YourMove;
    private Moves OpponentMove;
    /// <summary>
    /// The robot plays these moves in order and wraps around, so its moves can be predicted once
    /// you know where it started.
    /// </summary>
    private Moves[] OPPO_PATTERN = { Moves.Jab, Moves.Uppercut, Moves.Feint };
    private int oppoPatPos;
    private Outcome TheOutcome;

    public override void _Ready()
    {
        base._Ready();
        // Picks a random starting point in the pattern, so each fight can open with a different
        // robot move.
        oppoPatPos = Util.RandInt(0, OPPO_PATTERN.Length);
        UpdateBoxes();
    }

    public override void _Input(InputEvent @event)
    {
        base._Input(@event);
        if (Visible)
        {
            // remove the little popup
            Viewport parent = Util.FindParentByType<Viewport>(this);
            if (parent != null)
            {
                RobotFightStart fightStart = Util.FindChildByType<RobotFightStart>(parent);
                fightStart?.QueueFree();
            }
            // Each action is checked on its own. The popup removal above runs for every input
            // event, not only for fight keys.
            if (@event.IsActionPressed("fight_1"))
                MakeFightMove(Moves.Uppercut);
            if (@event.IsActionPressed("fight_2"))
                MakeFightMove(Moves.Feint);
            if (@event.IsActionPressed("fight_3"))
                MakeFightMove(Moves.Jab);
            if (@event.IsActionPressed("fight_4"))
                MakeFightMove(Moves.Laser);
            if (OS.IsDebugBuild() && @event.IsActionPressed("cheat_win_fight"))
                PlayerWinsFight();
        }
    }

    private void MakeFightMove(Moves move)
    {
        // Reads the move, then advances the index. With three entries, position 2 plays Feint and
        // the index wraps back to 0.
        OpponentMove = OPPO_PATTERN[oppoPatPos];
        oppoPatPos = (oppoPatPos + 1) % OPPO_PATTERN.Length;
        YourMove = move;
        // The laser skips the win table and takes 6 off the robot, so 9 drops to 3. The round
        // counts as having no winner, so no further damage is applied below.
        if (YourMove == Moves.Laser)
        {
            Dishonor = true;
            RobotHealth -= 6;
            TheOutcome = Outcome.Nobody_wins;
            Util.SpawnOneShotSound("res://sounds/laser.wav", this);
        }
        else if (YourMove == Moves.Uppercut && OpponentMove == Moves.Jab)
            TheOutcome = Outcome.You_win;
        else if (YourMove == Moves.Jab && OpponentMove == Moves.Feint)
            TheOutcome = Outcome.You_win;
        else if (YourMove == Moves.Feint && OpponentMove == Moves.Uppercut)
            TheOutcome = Outcome.You_win;
        else if (OpponentMove == Moves.Uppercut && YourMove == Moves.Jab)
            TheOutcome = Outcome.Robot_wins;
        else if (OpponentMove == Moves.Jab && YourMove == Moves.Feint)
            TheOutcome = Outcome.Robot_wins;
        else if (OpponentMove == Moves.Feint && YourMove == Moves.Uppercut)
            TheOutcome = Outcome.Robot_wins;
        else
            TheOutcome = Outcome.Nobody_wins;
        // Uppercut beats Jab, Jab beats Feint and Feint beats Uppercut. Matching moves fall
        // through to no winner, so only a win or a loss changes health here, by one point.
        if (TheOutcome == Outcome.You_win)
        {
            RobotHealth--;
            Util.SpawnOneShotSound("res://sounds/fight_damage_enemy.wav", this);
        }
        else if (TheOutcome == Outcome.Robot_wins)
        {
            YourHealth--;
            Util.SpawnOneShotSound("res://sounds/fight_hit.wav", this);
        }
        if (RobotHealth <= 0)
            PlayerWinsFight();
        if (YourHealth <= 0)
        {
            SceneTree tree = GetTree();
            CrawlScreen.PutUpCrawlScreen(this, "KO! Better luck\nnext time!", () => tree.ChangeSceneToFile("res://maps/Default.tscn"));

        }
        UpdateBoxes();
    }

    private void PlayerWinsFight()
    {
        // dead robot
        foreach (Label lbl in Util.FindChildrenByType<Label>(this))
            lbl.Visible = false;
        // Finds the coordinate label under the enclosing Viewport, makes it visible and fills it
        // with the pirate station's sector, coded by EncryptWithPirateCode.
        Util.FindChildByName<Label>(Util.FindParentByType<Viewport>(this), "EncryptedCoordinates").Visible = true;
        Util.FindChildByName<Label>(Util.FindParentByType<Viewport>(this), "EncryptedCoordinates").Text =
            "You get encrypted\ncoordinates!\n" +
            EncryptWithPirateCode(ShipLocationLabel.LocToSector(Util.FindChildByName<Node3D>(GetTree().CurrentScene, "PirateStation").Position));
        // Unfreezes the station player once the robot is beaten.
        Util.FindChildByType<InStationPC>(GetTree().CurrentScene).Frozen = false;

    }

    /// <summary>
    /// Swaps each digit for its paired letter and drops every other character, so "12" becomes
    /// "BX".
    /// </summary>
    string EncryptWithPirateCode(string s)
    {
        (char, char)[] convert = { ('0','J'), ('1','B'), ('2','X'), ('3','E'), ('4','U'), ('5','A'), ('6','Q'), ('7','Z'), ('8','L'), ('9','S') };
        string ret = "";
        foreach (char c in s)
        {
            foreach ((char, char) t in convert)
            {
                if (t.Item1 == c)
                {
                    ret += t.Item2;
                    break;
                }
            }
        }
        return ret;
    }

    private void UpdateBoxes()
    {
        // Both move fields start as Invalid, the enum's default, so the outcome label stays blank
        // until the first move.
        if (YourMove == Moves.Invalid)
            // we've not played a move yet
            Util.FindChildByName<Label>(this, "OutcomeLabel").Text = "";
        else
            Util.FindChildByName<Label>(this, "OutcomeLabel").Text =
                YourMove + " vs " + OpponentMove + "\n" + TheOutcome.ToString().Replace('_', ' ');
        Util.FindChildByName<Label>(this, "HealthLabel").Text = "You=" + YourHealth + " Robot=" + RobotHealth;
        // Shows the key currently bound to each fight action, in the order Uppercut, Feint, Jab,
        // Laser.
        Util.FindChildByName<Label>(this, "KeyLabel").Text =
            $"U={UIUtil.GetActionKey("fight_1")} F={UIUtil.GetActionKey("fight_2")} J={UIUtil.GetActionKey("fight_3")} L={UIUtil.GetActionKey("fight_4")}";
    }
}
