// Stand-in for a MongoDB server, which cannot be had on these machines: speaks the wire
// protocol on 127.0.0.1:27017 and keeps its databases in memory, empty at each start.
// It answers only what MongoDB.Driver sends for the three programs; bson encodes, mingo matches and updates.
const net = require("net");
const { BSON, Long, ObjectId } = require("bson");
const { find, update } = require("mingo");

const collections = {};
const collection = (c, name) => (collections[c.$db + "." + name] ??= []);
const copy = (doc) => BSON.deserialize(BSON.serialize(doc));

const hello = () => ({
  ismaster: true, isWritablePrimary: true, helloOk: true, minWireVersion: 0, maxWireVersion: 21,
  maxBsonObjectSize: 16777216, maxMessageSizeBytes: 48000000, maxWriteBatchSize: 100000,
  localTime: new Date(), logicalSessionTimeoutMinutes: 30, ok: 1,
});

const commands = {
  hello, isMaster: hello, ismaster: hello,
  find(c) {
    const docs = find(collection(c, c.find), c.filter ?? {}).all().slice(0, c.limit || undefined);
    return { cursor: { id: Long.fromNumber(0), ns: c.$db + "." + c.find, firstBatch: docs }, ok: 1 };
  },
  insert(c) {
    for (const doc of c.documents) collection(c, c.insert).push({ _id: new ObjectId(), ...doc });
    return { n: c.documents.length, ok: 1 };
  },
  delete(c) {
    const docs = collection(c, c.delete);
    let n = 0;
    for (const { q, limit } of c.deletes) {
      for (const doc of find(docs, q).all().slice(0, limit || undefined)) docs.splice(docs.indexOf(doc), 1), n++;
    }
    return { n, ok: 1 };
  },
  findAndModify(c) {
    const doc = find(collection(c, c.findAndModify), c.query ?? {}).next();
    const before = doc && copy(doc);
    if (doc) update(doc, c.update);
    return { lastErrorObject: { n: doc ? 1 : 0, updatedExisting: !!doc }, value: doc ? (c.new ? doc : before) : null, ok: 1 };
  },
};

function answer(c) {
  const run = commands[Object.keys(c)[0]];
  return run ? run(c) : { ok: 0, code: 59, codeName: "CommandNotFound", errmsg: "no such command: '" + Object.keys(c)[0] + "'" };
}

function reply(socket, requestId, opCode, body) {
  const head = Buffer.alloc(16);
  head.writeInt32LE(16 + body.length, 0);
  head.writeInt32LE(requestId, 8);
  head.writeInt32LE(opCode, 12);
  socket.write(Buffer.concat([head, body]));
}

function handle(socket, msg) {
  const requestId = msg.readInt32LE(4), opCode = msg.readInt32LE(12);
  if (opCode === 2004) { // OP_QUERY, only for the handshake: flags, collection name, skip, return, query
    const at = msg.indexOf(0, 20) + 9;
    const doc = BSON.serialize(answer(BSON.deserialize(msg.subarray(at, at + msg.readInt32LE(at)))));
    const fields = Buffer.alloc(20); // responseFlags, cursorID, startingFrom, numberReturned
    fields.writeInt32LE(1, 16);
    return reply(socket, requestId, 1, Buffer.concat([fields, doc]));
  }
  if (opCode !== 2013) return socket.destroy();
  const end = msg.readUInt32LE(16) & 1 ? msg.length - 4 : msg.length;
  let c, at = 20;
  const sequences = {};
  while (at < end) { // sections: kind 0 is the command, kind 1 a sequence of documents
    const stop = at + 1 + msg.readInt32LE(at + 1);
    if (msg[at] === 0) {
      c = BSON.deserialize(msg.subarray(at + 1, stop));
    } else {
      const nameEnd = msg.indexOf(0, at + 5);
      const docs = (sequences[msg.toString("utf8", at + 5, nameEnd)] = []);
      for (let d = nameEnd + 1; d < stop; d += msg.readInt32LE(d)) docs.push(BSON.deserialize(msg.subarray(d, d + msg.readInt32LE(d))));
    }
    at = stop;
  }
  const body = BSON.serialize(answer(Object.assign(c, sequences)));
  reply(socket, requestId, 2013, Buffer.concat([Buffer.alloc(5), body]));
}

net.createServer((socket) => {
  let pending = Buffer.alloc(0);
  socket.on("error", () => socket.destroy());
  socket.on("data", (data) => {
    pending = Buffer.concat([pending, data]);
    while (pending.length >= 4 && pending.length >= pending.readInt32LE(0)) {
      const size = pending.readInt32LE(0);
      handle(socket, pending.subarray(0, size));
      pending = pending.subarray(size);
    }
  });
}).listen(27017, "127.0.0.1", () => console.log("MongoDB stand-in listening on 127.0.0.1:27017"));
