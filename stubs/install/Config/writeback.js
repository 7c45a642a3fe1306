// writeback action
