public class rank_rule {
    public class elem {
        // A new player has the lowest.
        public enum rank { rookie, amateur, pro, expert, master, legend, miracle }
    }
}
