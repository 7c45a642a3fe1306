// writeback-void action
