// read action
