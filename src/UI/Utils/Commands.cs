using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace NETCommon.UI.Utils
{
  public class Commands
  {
    private List<Command> commands;

    /// <summary>
    /// Update handlers run on every Application.Idle so each command can refresh its own state; an
    /// exception from one handler is swallowed and the others still run.
    /// </summary>
    public Commands()
    {
      commands = new List<Command>();
      // The idle handler is never detached, so the Commands instance and its commands stay alive
      // while the application runs.
      Application.Idle += ((a, b) =>
      {
        foreach (Command cmd in commands)
        {
          if (cmd.updateHandler != null)
          {
            try
            {
              cmd.updateHandler(cmd, new CommandEventArgs(cmd));
            }
            catch
            {
            }
          }
        }
      });
    }

    /// <summary>
    /// Duplicates are found through Command.Equals, that is by name, so a second command with the
    /// same name is ignored.
    /// </summary>
    public void Add(Command command)
    {
      if (commands.Contains(command))
        return;

      commands.Add(command);
    }
  }

  /// <summary>
  /// Event parameters for an update handler
  /// </summary>
  public class CommandEventArgs : EventArgs
  {
    Command command;

    /// <summary>
    /// Command associated with the event
    /// </summary>
    public Command Command
    {
      get
      {
        return command;
      }
    }

    /// <summary>
    /// Create a new instance
    /// </summary>
    /// <param name="command">Command for the event.</param>
    public CommandEventArgs(Command command)
    {
      this.command = command;
    }

    /// <summary>
    /// Create an uninitialised instance
    /// </summary>
    public CommandEventArgs()
      : this(null)
    {
    }
  }

  /// <summary>
  /// Manages an application command.
  /// A command allows all items that activate a command (a place in the application like the menu, toolbar, context menu, etc.) to be managed.
  /// Each activating item is called a command item.
  /// </summary>
  public class Command : IEquatable<Command>
  {
    #region Class data
    ToolStripItem toolStripItem;
    ToolStripItem menuStripItem;
    ToolStripItem ctxMenuStripItem;
    Image image;
    EventHandler handler;
    internal EventHandler<CommandEventArgs> updateHandler;
    string commandName = "";
    bool enabled;

    /// <summary>
    /// Gets all items that activates the command.
    /// </summary>
    ToolStripItem[] Items
    {
      get
      {
        // Slots may be null; every caller checks each item before use.
        return new ToolStripItem[] { toolStripItem, menuStripItem, ctxMenuStripItem };
      }
    }
    #endregion

    /// <summary>
    /// Create a command object from its name.
    /// </summary>
    /// <param name="commandName">Command name.</param>
    internal Command(string commandName)
    {
      this.commandName = commandName;
    }

    /// <summary>
    /// Create an empty command object.
    /// </summary>
    public Command()
    {
    }

    /// <summary>
    /// Create a new command object.
    /// </summary>
    /// <param name="commandName">Name of the command.</param>
    /// <param name="handler">Command handler. Isvoked when the command is activated.</param>
    /// <param name="updateHandler">Update handler for the command.</param>
    /// <param name="menuStripItem">Menu strip item that activates the command.</param>
    /// <param name="toolStripItem">Tool strip item that activates the command.</param>
    /// <param name="ctxMenuStripItem">Context menu strip item that activates the command.</param>
    /// <param name="image">Default image used for toobar and context menu items.
    /// If a non null parameter is passed, this image is copied into each item.
    /// Else image is retrieved from menu item.</param>
    public Command(string commandName, EventHandler handler, EventHandler<CommandEventArgs> updateHandler,
      ToolStripItem menuStripItem, ToolStripItem toolStripItem,
      ToolStripItem ctxMenuStripItem, Image image)
    {
      if (commandName == null || commandName == "")
      {
        throw new ArgumentNullException("commandName");
      }

      if (handler == null)
      {
        throw new ArgumentNullException("handler");
      }

      this.commandName = commandName;
      this.menuStripItem = menuStripItem;
      this.toolStripItem = toolStripItem;
      this.ctxMenuStripItem = ctxMenuStripItem;
      // An explicit image wins; otherwise the first item with an image supplies it, in toolbar,
      // menu, context menu order.
      if ((this.image = image) == null)
      {
        foreach (ToolStripItem item in Items)
        {
          if (item != null && item.Image != null)
          {
            this.image = item.Image;
            break;
          }
        }
      }
      // Goes through the setter so every item ends up showing the same image.
      Image = this.image;
      this.handler = handler;
      this.updateHandler = updateHandler;

      foreach (ToolStripItem item in Items)
      {
        if (item != null)
        {
          // Handler gets the command as sender, not the clicked item, so one handler serves all
          // three places.
          item.Click += ((object sender, EventArgs e) =>
            {
              handler(this, e);
            });
        }
      }
    }

    /// <summary>
    /// Image used for toolbar and context menu items.
    /// Setting this property will also update toolbar and context menu items image.
    /// </summary>
    public Image Image
    {
      get
      {
        return image;
      }
      set
      {
        image = value;
        foreach (ToolStripItem item in Items)
        {
          if (item != null)
          {
            item.Image = image;
          }
        }
      }
    }

    /// <summary>
    /// Command name.
    /// </summary>
    public string CommandName
    {
      get
      {
        return commandName;
      }
    }

    /// <summary>
    /// True if command is enabled
    /// </summary>
    public bool Enabled
    {
      get
      {
        return enabled;
      }
      // Items are updated only when set, so the field and items can differ if an item is changed
      // directly.
      set
      {
        enabled = value;
        foreach (ToolStripItem item in Items)
        {
          if (item != null)
          {
            item.Enabled = enabled;
          }
        }
      }
    }

    /// <summary>
    /// Create a command object from a menu strip item.
    /// </summary>
    /// <param name="commandName">Command name.</param>
    /// <param name="handler">Event handler. Invoked when the command is activated.</param>
    /// <param name="updateHandler">Update event handler.</param>
    /// <param name="menuStripItem">Menu strip item containing the command.</param>
    public Command(string commandName, EventHandler handler, EventHandler<CommandEventArgs> updateHandler, ToolStripItem menuStripItem)
      : this(commandName, handler, updateHandler, menuStripItem, null, null, null)
    {
    }

    /// <summary>
    /// Create a command object from a menu strip item.
    /// </summary>
    /// <param name="commandName">Command name.</param>
    /// <param name="handler">Event handler. Invoked when the command is activated.</param>
    /// <param name="updateHandler">Update event handler.</param>
    /// <param name="menuStripItem">Menu strip item containing the command.</param>
    /// <param name="image">Default image used for toobar and context menu items.
    /// If a non null parameter is passed, this image is copied into each item.
    /// Else image is retrieved from menu item.</param>
    public Command(string commandName, EventHandler handler, EventHandler<CommandEventArgs> updateHandler, ToolStripItem menuStripItem,
      Image image)
      : this(commandName, handler, updateHandler, menuStripItem, null, null, image)
    {
    }

    /// <summary>
    /// Create a command object from a menu strip item.
    /// </summary>
    /// <param name="commandName">Command name.</param>
    /// <param name="handler">Event handler. Invoked when the command is activated.</param>
    /// <param name="updateHandler">Update event handler.</param>
    /// <param name="menuStripItem">Menu strip item containing the command.</param>
    /// <param name="toolStripItem">Toolbar strip item containing the command.</param>
    public Command(string commandName,
      EventHandler handler, EventHandler<CommandEventArgs> updateHandler, ToolStripItem menuStripItem,
      ToolStripItem toolStripItem)
      : this(commandName, handler, updateHandler, menuStripItem, toolStripItem, null, null)
    {
    }

    /// <summary>
    /// Create a command object from a menu strip item.
    /// </summary>
    /// <param name="commandName">Command name.</param>
    /// <param name="handler">Event handler. Invoked when the command is activated.</param>
    /// <param name="updateHandler">Update event handler.</param>
    /// <param name="menuStripItem">Menu strip item containing the command.</param>
    /// <param name="toolStripItem">Toolbar strip item containing the command.</param>
    /// <param name="image">Default image used for toobar and context menu items.
    /// If a non null parameter is passed, this image is copied into each item.
    /// Else image is retrieved from menu item.</param>
    public Command(string commandName,
      EventHandler handler, EventHandler<CommandEventArgs> updateHandler, ToolStripItem menuStripItem,
      ToolStripItem toolStripItem, Image image)
      : this(commandName, handler, updateHandler, menuStripItem, toolStripItem, null, image)
    {
    }

    /// <summary>
    /// Create a command object from a menu strip item.
    /// </summary>
    /// <param name="commandName">Command name.</param>
    /// <param name="handler">Event handler. Invoked when the command is activated.</param>
    /// <param name="updateHandler">Update event handler.</param>
    /// <param name="menuStripItem">Menu strip item containing the command.</param>
    /// <param name="toolStripItem">Toolbar strip item containing the command.</param>
    /// <param name="ctxMenuItem">Context menu strip item containing the command.</param>
    public Command(string commandName,
      EventHandler handler, EventHandler<CommandEventArgs> updateHandler, ToolStripItem menuStripItem,
      ToolStripItem toolStripItem, ToolStripItem ctxMenuItem)
      : this(commandName, handler, updateHandler, menuStripItem, toolStripItem, ctxMenuItem, null)
    {
    }

    /// <summary>
    /// Test equality by comparing to another command
    /// </summary>
    /// <param name="other">Other command.</param>
    /// <returns>True if this instance is equal to parameter.</returns>
    public bool Equals(Command other)
    {
      // Equal by name only; GetHashCode and Equals(object) are not overridden, so hashed
      // collections do not use this rule.
      return other != null && other.commandName == commandName;
    }

    /// <summary>
    /// Returns this object's command name.
    /// </summary>
    /// <returns>This object's command name.</returns>
    public override string ToString()
    {
      return commandName;
    }
  }
}
