/*
 * A destructible pirate station: damage lowers the exported Health. When Health reaches zero, the
 * node is freed and a crawl screen then reloads the default map.
 */
using Godot;
using Godot.Collections;

public partial class PirateStation : StaticBody3D
{
    [Export] private float Health = 25f;

    public void TakeDamage(float amt)
    {
        if (Health <= 0) return;
        Health -= amt;
        if (Health <= 0)
        {
            var tree = GetTree();
            QueueFree();
            CrawlScreen.PutUpCrawlScreen(this, "You destroyed the\npirate station and\nrecovered the gems!", () =>
            {
                tree.ChangeSceneToFile("res://maps/Default.tscn");
            });
        }
    }
}
