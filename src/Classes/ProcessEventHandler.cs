namespace WpfDock.Classes {
    public delegate void ProcessEventHandler(object sender, ProcessesEventArgs args);
}
